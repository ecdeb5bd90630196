/*
 * This is one entry in the sort panel. Clicking it applies its sort type through the panel and
 * plays the click sound. SetView shows an up arrow when this entry's order is active and
 * ascending, a down arrow when it is active and descending, and nothing otherwise.
 */
using UnityEngine;

public class CFP_SortPanelBtn : MonoBehaviour {

    public CFP_SortPanel sortPanel;
    public SpriteRenderer up_sp;
    public SpriteRenderer down_sp;
    public EFreePlaySort sortType;
    public CUI_Button button;
    public AudioClip m_clickSong;

    // Use this for initialization
    void Start () {
        button.onPressedEvent += delegate {
        }; 
	}

    public void OnMouseDown()
    {
        // Picking a different sort type always starts ascending. Clicking the active type again
        // flips the direction.
        if (CSingleton<CFreePlaySceneMgr>.Instance.sortType != sortType)
        {
            sortPanel.BtnSetSortType(sortType, true);
        }
        else
        {
            sortPanel.BtnSetSortType(sortType, !CSingleton<CFreePlaySceneMgr>.Instance.sortAscend);
        }
        CSFX_Mgr.Play(m_clickSong, 1f);
    }

    public void SetView(EFreePlaySort type, bool sortAscend)
    {
        if (type != sortType)
        {
            up_sp.gameObject.SetActive(false);
            down_sp.gameObject.SetActive(false);
        } else {
			if (sortAscend) {
				up_sp.gameObject.SetActive (true);
				down_sp.gameObject.SetActive (false);
			} else {
				up_sp.gameObject.SetActive (false);
				down_sp.gameObject.SetActive (true);
			}
		}
    }
}
