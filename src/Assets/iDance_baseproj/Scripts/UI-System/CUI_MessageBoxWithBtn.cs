/*
 * Message box whose buttons and frame sprite depend on MB_Type: OK shows only the Ok button,
 * YES_NO shows Yes and No, and NONE shows no buttons. setup stores the callback, sets the text and
 * size, enables input and starts the opening animation. Dismiss plays the animation backward, and
 * the animation calls Kill when it reaches 0, which removes the box from its layer and destroys
 * it. Button handlers go through Done, which disables input before invoking the callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUI_MessageBoxWithBtn : CUI_MessageBox
{

    [SerializeField]
    private RectTransform box;
    [SerializeField]
    private Text uiText;
    [SerializeField]
    private Image frame;
    [SerializeField]
    private Sprite ynSP;
    [SerializeField]
    private Sprite okSP;
    [SerializeField]
    private Sprite noSP;
    [SerializeField]
    private GameObject YesBtn;
    [SerializeField]
    private GameObject NoBtn;
    [SerializeField]
    private GameObject OkBtn;
    [SerializeField]
    private CUI_MessageBox_Anim anim;
    DAction _action;
    bool bReceiveAction;

    override public void setup(string text, MB_Type type, Vector2 size, DAction action)
    {
        _action = action;

        setText(text);

        box.sizeDelta = size;
        // A type not matched by these branches leaves the frame and buttons as they are.
        if (type == MB_Type.OK)
        {
            frame.sprite = okSP;
            YesBtn.SetActive(false);
            NoBtn.SetActive(false);
            OkBtn.SetActive(true);
        }
        else if (type == MB_Type.YES_NO)
        {
            frame.sprite = ynSP;
            YesBtn.SetActive(true);
            NoBtn.SetActive(true);
            OkBtn.SetActive(false);
        }
        else if (type == MB_Type.NONE)
        {
            frame.sprite = noSP;
            YesBtn.SetActive(false);
            NoBtn.SetActive(false);
            OkBtn.SetActive(false);
        }

        // Input is enabled before the animation starts, so buttons respond during the opening
        // animation.
        this.StartDetecting();

        // Speed 1 makes CUI_MessageBox_Anim play forward from the hidden state its Awake set up.
        anim.animateSpeed = 1;

    }

    void ResetUI()
    {
    }
    override public void Dismiss()
    {
        // A timer above 0 means the box is at least partly shown, so it closes through the reverse
        // animation. At 0 it is destroyed immediately.
        if (anim.timer > 0)
            anim.animateSpeed = -1;
        else
            this.Kill();
    }

    override public void setText(string text)
    {
        uiText.text = text;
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
        // Input is cleared before the callback fires, so one click produces one callback even if
        // the callback itself triggers another click handler.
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
