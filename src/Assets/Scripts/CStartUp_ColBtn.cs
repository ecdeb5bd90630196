/*
 * Re-exposes the inner button's press as its own onPressedEvent and shows or hides the selection
 * marker.
 */
using UnityEngine;

public class CStartUp_ColBtn : MonoBehaviour {
    public GameObject selecting;
    public CUI_Button btn;
    public GameObject page;
    public delegate void OnPressed();
    public OnPressed onPressedEvent;
    void Awake()
    {
        btn.onPressedEvent += () =>
            {
                if (onPressedEvent != null)
                    onPressedEvent();
            };
    }

    public void turnOn(bool on)
    {
        // Does nothing if no selecting object is assigned.
        if (selecting)
            selecting.SetActive(on);
    }

}
