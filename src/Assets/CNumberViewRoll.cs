/*
 * Runs in edit mode too, so moving t in the inspector rewrites the number view straight away.
 */
using UnityEngine;
[ExecuteInEditMode]
public class CNumberViewRoll : MonoBehaviour {
    public CNumberView number;
    public int From;
    public int To;
    public string format;
	[Range(0,1)]
	public float t;
	/// <summary>
	/// Starts outside 0 to 1 so the first Update always writes.
	/// </summary>
	private float old_t = -1.0f;
	// Update is called once per frame
	void Update () {
	    if(old_t != t){
	    	old_t = t;
	    	// The cast truncates: From 0, To 10, t 0.55 gives 5.5, shown as 5.
	    	int value = (int)Mathf.Lerp((float)From,(float)To,t);
	    	if(string.IsNullOrEmpty(format)){
	    		number.number = value.ToString();
	    	}else{
	    		number.number = string.Format(format,value);
	    	}
	    }
	}
}
