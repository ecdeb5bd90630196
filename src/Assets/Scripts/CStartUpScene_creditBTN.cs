/*
 * A press on the credit button sets the start scene manager's state to CREDIT.
 */
using UnityEngine;

public class CStartUpScene_creditBTN : MonoBehaviour {


    public CUI_Button btn;

    // Use this for initialization
	void Start () {
        btn.onPressedEvent += () =>
        {
            CSingleton<CStartScene_Mgr>.Instance.SceneState = EStartSceneState.CREDIT;
        };
	}
	

}
