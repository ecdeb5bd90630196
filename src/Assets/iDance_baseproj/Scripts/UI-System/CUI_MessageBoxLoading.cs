/*
 * Loading message box that shows its text with dots cycling after it while its loading animation
 * plays in and out. setup stores the callback, sets the text and size, enables input and starts
 * the opening animation. Dismiss runs the animation in reverse, and the animation calls Kill when
 * it reaches 0. Yes, No and Ok go through Done, which fires the callback once.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUI_MessageBoxLoading : CUI_MessageBox
{

    [SerializeField]
    private RectTransform box;
    [SerializeField]
    private Text uiText;
    [SerializeField]
    private Image frame;
    [SerializeField]
    private CUI_MessageBox_AnimLoading anim;

    private string realtext = string.Empty;
    private string displaytext = string.Empty;

    DAction _action;
    bool bReceiveAction;

    override public void setup(string text, MB_Type type, Vector2 size, DAction action)
    {
        _action = action;

        setText(text);

        box.sizeDelta = size;

        this.StartDetecting();

        anim.animateSpeed = 1;

    }

    public void Update()
    {
        // Frames 60, 120 and 180 each add a dot, and frame 240 resets to the plain text, so the
        // display cycles through zero to three dots.
        if (Time.frameCount % 60 == 0)
        {
            displaytext += ".";		
			uiText.text = displaytext;
        }

        if (Time.frameCount % 240 == 0)
        {
            displaytext = realtext;
			uiText.text = displaytext;
        }
    }

    void ResetUI()
    {
    }
    override public void Dismiss()
    {
        // If the animation has left 0, it plays backward and kills the box at 0. Otherwise the box
        // is already hidden and is destroyed at once.
        if (anim.timer > 0)
            anim.animateSpeed = -1;
        else
            this.Kill();
    }

    override public void setText(string text)
    {
        realtext = text;
        displaytext = text;
		uiText.text = displaytext;
    }

    override public void Kill()
    {
        removeFromLayer();
        Destroy(gameObject);
    }

    public void Yes()
    {
        Done(MB_ActionType.YES);

    }
    public void No()
    {
        Done(MB_ActionType.NO);
    }
    public void Ok()
    {
        Done(MB_ActionType.OK);
    }

    public void Done(MB_ActionType actionType)
    {
        // Input is turned off before the callback fires, so repeated clicks invoke it only once
        // until StartDetecting is called again.
        if (bReceiveAction)
        {
            this.StopDetecting();
            _action(this, actionType);
        }
    }

    public override void StartDetecting()
    {
        bReceiveAction = true;
    }

    public override void StopDetecting()
    {
        bReceiveAction = false;
    }
}
