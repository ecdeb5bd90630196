using UnityEngine;

// The player info's tabs, one button a page in the order of Page: a press tells the page chosen.
public class C4_PlayerInfoUI_PageSwitcher : MonoBehaviour
{
    public enum Page { PlayerInfo, Character, Code }

    public CUI_Button[] tabs;
    public System.Action<Page> onPageChangeWithNewPageInfo;

    void Start()
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            Page page = (Page)i;
            tabs[i].onPressedEvent += delegate
            {
                if (onPageChangeWithNewPageInfo != null)
                    onPageChangeWithNewPageInfo(page);
            };
        }
    }
}
