/*
 * Activates the label object that matches the current free-play page type, once at start and again
 * on FreePlayLoadEnded; labels are only ever switched on here, never off.
 */
using UnityEngine;

public class CFP_PageTypeName : MonoBehaviour
{
    public GameObject regularSP;
    public GameObject extraSP;
    public GameObject eventSP;

    private void Start()
	{
		FreePlayLoadEnded();
	}

	private void FreePlayLoadEnded()
	{
		EFreePlayPage pageType = CGlobalMgr.FreePlay.get().pageType;

        if (pageType == EFreePlayPage.REGULAR)
        {
            regularSP.SetActive(true);
        }
        else if (pageType == EFreePlayPage.EXTRA)
        {
            extraSP.SetActive(true);
        }
        else if (pageType == EFreePlayPage.EVENT)
        {
            eventSP.SetActive(true);
        }
    }
}
