/*
 * Raises onPressedEvent when a press is released on this object.
 */
using UnityEngine;

public class C4_UI_buttonEvent : MonoBehaviour
{
    public event System.Action onPressedEvent;

    void OnMouseUpAsButton()
    {
        if (onPressedEvent != null)
            onPressedEvent();
    }
}
