/*
 * A sprite button that fires onPressedEvent when a press starts and ends on it while enabled,
 * showing btn_down while held.
 */
using UnityEngine;

public class CUI_Button : MonoBehaviour {

    public delegate void OnPressed();
    public OnPressed onPressedEvent;

    public SpriteRenderer sp;
    public Sprite btn_up;
    public Sprite btn_down;

    private bool _enable = true;
    private bool exited = true;

    public void setEnable(bool enable)
    {
        // Resetting exited drops any press already under way.
        _enable = enable;
        exited = true;
    }

    public void setSprite(Sprite up, Sprite down)
    {
        btn_up = up;
        btn_down = down;
        sp.sprite = up;
    }

    public void unSubAllEvent()
    {
        onPressedEvent = null;
    }

    public void CallEvent()
    {
        if (onPressedEvent != null)
        {
            onPressedEvent();
        }
    }

    void OnMouseDown()
    {
        if (!_enable)
            return;
        exited = false;
        if (btn_down != null)
            sp.sprite = btn_down;
    }

    void OnMouseUp()
    {
        // The up sprite comes back even while the button is disabled.
        if (btn_up != null)
            sp.sprite = btn_up;
    }

    void OnMouseExit()
    {
        exited = true;
    }

    void OnMouseUpAsButton()
    {
        if (_enable && !exited)
        {
            // Set again before the call so that a press fires once; leaving the button also sets
            // it, which cancels the press.
            exited = true;
            CallEvent();
        }
    }
}
