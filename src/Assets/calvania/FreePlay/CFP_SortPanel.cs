/*
 * The sort panel holds buttons for each sort order and the jump-to-top and jump-to-bottom buttons.
 * Choosing an order updates the scene manager's stored type and direction, re-sorts the songs, and
 * refreshes every arrow and icon. A selector marker then eases toward the chosen button. Opening
 * and closing both run through CFP_SortPanelAnim.
 */
using UnityEngine;

public class CFP_SortPanel : MonoBehaviour {
    public CFP_SongList songlist;
    public CFP_SortBtn btn;
    public CFP_SortPanelBtn[] sortBtns;
    public Transform selector;

    public CUI_Button toTop;
    public CUI_Button toButtom;
    public CUI_Button backBtn;

    public GameObject titleBtn;
    public CFP_SongMove_Float songListMove;
    public CFP_Avator avator;
    public CFP_SortPanelAnim anim;

    Transform selectorToLoc;
    float heightOffset = -80f;
    float widthOffset = -19.114391f;


    /// <summary>
    /// This is called from CFP_SortBtn.FreePlayLoadEnded, and each call adds the three handlers
    /// again.
    /// </summary>
    public void SetUp()
    {
        toTop.onPressedEvent += delegate {
            songListMove.GoTo(0);
        };

        toButtom.onPressedEvent += delegate {
            songListMove.GoTo(CSingleton<CFreePlaySceneMgr>.Instance.m_songs.Count-1);
        };

        backBtn.onPressedEvent += delegate {
            SetVisible(false);
        };
    }

    public void BtnSetSortType(EFreePlaySort type, bool sortAscend)
    {
        CSingleton<CFreePlaySceneMgr>.Instance.sortType = type;
        CSingleton<CFreePlaySceneMgr>.Instance.sortAscend = sortAscend;
        CSingleton<CFreePlaySceneMgr>.Instance.SortSong(type, sortAscend);
        for (int i = 0; i < sortBtns.Length; i++)
        {
            sortBtns[i].SetView(type, sortAscend);
        }

        btn.SetView(CSingleton<CFreePlaySceneMgr>.Instance.sortType);
        // The sortBtns array is indexed by enum value, just like the icons on the sort button.
        SelectorTo(sortBtns[(int)type].transform);
    }

    void SelectorTo(Transform loc)
    {
        selectorToLoc = loc;
    }

    void Update()
    {
        // The selector closes a share of 10*deltaTime of the remaining gap each frame. At 60 fps
        // that is about 17% per frame, and it stops once the gap is within 0.01.
        if (selectorToLoc != null && Vector3.Distance(selector.localPosition, selectorToLoc.localPosition) > 0.01f)
        {
            selector.localPosition=Vector3.Lerp(selector.localPosition,
                                                    selectorToLoc.localPosition, 10f*Time.deltaTime);
        }

        // While the panel is active, the song list never vanishes when it stops moving. The
        // animation sets this back to true after the panel closes.
        songListMove.m_songListDisappearWhenStationary = false;
    }

    public void Cancel()
    {
        SetVisible(false);
    }

    /// <summary>
    /// Showing the panel activates it at once and plays the animation forward. Hiding only reverses
    /// the animation, and the animation deactivates the panel later.
    /// </summary>
    public void SetVisible(bool vis)
    {
        if (vis)
        {
            anim.animateSpeed = 1f;
            OnSetVisible(true);
        }
        else
        {
            anim.animateSpeed = -1f;
        }
    }

    public void OnSetVisible(bool vis)
    {
        titleBtn.SetActive(!vis);
        avator.gameObject.SetActive(!vis);
        backBtn.gameObject.SetActive(vis);
        gameObject.SetActive(vis);
    }
}
