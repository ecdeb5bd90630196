using UnityEngine;

public class CUI_AndriodBackBtn : MonoBehaviour {

    public CUI_Button button;

	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.Escape) && button != null)
        {
            button.CallEvent();
        }
	}
}
