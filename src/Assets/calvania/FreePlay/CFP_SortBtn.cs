/*
 * Opens the sort panel when the sort button is pressed, unless the free play scene manager's
 * action block is set. SetView shows the icon for the current sort type. When free play loading
 * ends, FreePlayLoadEnded wires up the panel's buttons and reapplies the stored sort type and
 * direction.
 */
using UnityEngine;

public class CFP_SortBtn : MonoBehaviour {
    public CUI_Button button;
    public CFP_SongList songlist;
    public CFP_SortPanel panel;
    public AudioClip clickSound;
    public GameObject[] sortTypeGO;
    // Use this for initialization
    void Start () {
        button.onPressedEvent += delegate {
            if (!CSingleton<CFreePlaySceneMgr>.Instance.m_actionBlock)
            {
                panel.SetVisible(true);
                CSFX_Mgr.Play(clickSound, 1f);
                CSingleton<CFP_Avator>.Instance.setGUIVisible(false, true, 3f);
            }
        };
	}

    public void SetView(EFreePlaySort sortType)
    {
        for(int i = 0; i < sortTypeGO.Length; i++)
        {
            sortTypeGO[i].SetActive(false);
        }

        // The sortTypeGO array must be ordered by EFreePlaySort value, because the enum is cast
        // straight to an index.
        sortTypeGO[(int)sortType].SetActive(true);
    }
	
    void FreePlayLoadEnded()
    {
        panel.SetUp();
        panel.BtnSetSortType(CSingleton<CFreePlaySceneMgr>.Instance.sortType, CSingleton<CFreePlaySceneMgr>.Instance.sortAscend);
    }
}
