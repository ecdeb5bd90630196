/*
 * Switches the start-scene manager to the SETTING state whenever the button is pressed.
 */
using UnityEngine;

public class CStartUpScene_settingBTN : MonoBehaviour {


    public CUI_Button btn;

    // Use this for initialization
	void Start () {
        btn.onPressedEvent += () =>
        {
            CSingleton<CStartScene_Mgr>.Instance.SceneState = EStartSceneState.SETTING;
        };
	}
	

}
