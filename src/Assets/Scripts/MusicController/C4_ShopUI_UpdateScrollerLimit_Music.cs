/*
 * Each frame, sets the scroller's upper limit to zero and its lower limit to minus the world
 * height of one default row per music item.
 */
using UnityEngine;

public class C4_ShopUI_UpdateScrollerLimit_Music : MonoBehaviour {

	public C4_ShopUI_PageScroller scrollerScript;
	public C4_ShopUI_MusicPageManager musicPagemanager;

	void Update()
	{
		scrollerScript.upperLimit = 0f;
		scrollerScript.lowerLimit = - C4_ShopUI_Utility.GetWorldHeight(musicPagemanager.concreteBuyableScriptableObjectList.Length, C4_ShopUI_Utility.DEFAULT_ROWHEIGHT);

		// A one-item list gets the two-row height instead.
		if(musicPagemanager.concreteBuyableScriptableObjectList.Length == 1)
		{
			scrollerScript.lowerLimit = - C4_ShopUI_Utility.GetWorldHeight(2, C4_ShopUI_Utility.DEFAULT_ROWHEIGHT);
		}
	}
}
