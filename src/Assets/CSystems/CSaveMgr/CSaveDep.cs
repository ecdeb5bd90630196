/*
 * Two global singletons that only hold inspector-set string and numeric fields, each turning its
 * own enabled flag off in Start.
 */
using UnityEngine;

public class CSaveDep0 : CSingletonGlobal<CSaveDep0> {
	[SerializeField]
	public string PasswordHash;
	[SerializeField]
	public string SaltKey;
	[SerializeField]
	public string VIKey;

	void Start(){
		enabled = false;
	}
}

/// <summary>
/// Its fields are only stored here; this class never reads them.
/// </summary>
public class CSaveDep1 : CSingletonGlobal<CSaveDep1> {
	[SerializeField]
	public string A;
	[SerializeField]
	public string B;
	[SerializeField]
	public string C;
	[SerializeField]
	public int _A;
	[SerializeField]
	public int _B;
	[SerializeField]
	public int _C;
	[SerializeField]
	public long _L;
	[SerializeField]
	public int _FULL;
	[SerializeField]
	public int _FREE;
	[SerializeField]
	public string _NOAC;

	void Start(){
		enabled = false;
	}
}
