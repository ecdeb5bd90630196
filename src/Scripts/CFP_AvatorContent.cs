using UnityEngine;

// The mascot's bubble: its button opens the full player info (CFP_FullPlayerInfo's back button closes it again).
public class CFP_AvatorContent : MonoBehaviour {
    public CUI_Button playerInfoBtn;
    public CFP_AvatorFrame frame;
    public CFP_UIAnimation fpui;

    void Start()
    {
        playerInfoBtn.onPressedEvent += delegate
        {
            CSingleton<CFP_Avator>.Instance.showAvator(false);
            frame.showFullPlayerContent(true, 1);
            fpui.Hide(1, true);
        };
    }
}
