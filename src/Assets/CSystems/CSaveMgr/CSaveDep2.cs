/*
 * Global singleton of save-related serialized strings and numbers, read through
 * CSaveDep2.Instance; Start switches the component off.
 */
using UnityEngine;

public class CSaveDep2 : CSingletonGlobal<CSaveDep2> {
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
	public int _D;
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
