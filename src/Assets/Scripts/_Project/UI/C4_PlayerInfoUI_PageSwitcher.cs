using UnityEngine;

public class C4_PlayerInfoUI_PageSwitcher : MonoBehaviour
{
    public enum Page { PlayerInfo, Character, Code }

    public System.Action<Page> onPageChangeWithNewPageInfo;
}
