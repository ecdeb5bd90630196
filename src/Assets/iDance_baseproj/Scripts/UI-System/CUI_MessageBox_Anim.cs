/*
 * Opening and closing animation for the button message box, spread over 0.45 s. Awake puts every
 * element in its hidden start state with speed -1, so nothing moves until the box sets the speed
 * to 1. Animate fades and slides the frame, text and buttons in staggered, overlapping segments.
 * When the animation plays backward down to 0, it calls Kill on its message box.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUI_MessageBox_Anim : CAnim
{

    [SerializeField]
    private CUI_MessageBox mb;
    [SerializeField]
    private RectTransform Frame;
    [SerializeField]
    private Image FrameImage;
    [SerializeField]
    private RectTransform YesBtn;
    [SerializeField]
    private Image YesImage;
    [SerializeField]
    private RectTransform NoBtn;
    [SerializeField]
    private Image NoImage;
    [SerializeField]
    private RectTransform OkBtn;
    [SerializeField]
    private Image OkImage;
    [SerializeField]
    private RectTransform TextRect;
    [SerializeField]
    private Text text;


    void Awake()
    {
        // The length matches the end of the latest segments, 0.45, so every segment can finish.
        length = 0.45f;
        timer = 0f;
        animateSpeed = -1f;

        YesImage.color = new Color(1f, 1f, 1f, 0f);
        NoImage.color = new Color(1f, 1f, 1f, 0f);
        OkImage.color = new Color(1f, 1f, 1f, 0f);
        text.color = new Color(1f, 1f, 1f, 0f);

        // These start values equal the Lerp origins Animate uses at t 0, so the first frame does
        // not jump.
        Frame.anchoredPosition = new Vector3(0f, -100f, 0f);

        var temp = TextRect.anchoredPosition;
        temp.y = -100f;
        TextRect.anchoredPosition = temp;

        temp = YesBtn.anchoredPosition;
        temp.y = -72f;
        YesBtn.anchoredPosition = temp;

        temp = NoBtn.anchoredPosition;
        temp.y = YesBtn.anchoredPosition.y;
        NoBtn.anchoredPosition = temp;

        temp = OkBtn.anchoredPosition;
        temp.y = -162f;
        OkBtn.anchoredPosition = temp;
    }

    void Update()
    {
        AnimUpdate();
    }

    public override void Animate()
    {
        if (inside(0f, 0.35f))
        {
            // Linear fade from transparent black to opaque white over the first 0.35 s.
            FrameImage.color = Color.Lerp(new Color(0f, 0f, 0f, 0f), new Color(1f, 1f, 1f, 1f), t);
        }

        if (inside(0f, 0.4f))
        {
            Frame.anchoredPosition = Vector3.Lerp(new Vector3(0f, -100f, 0f), Vector3.zero, sm_t);
        }

        if (inside(0.2f, 0.3f))
        {
            // The text fades only within 0.2 to 0.3, eased through CMath.smLerp.
            text.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), sm_t);
        }

        if (inside(0.1f, 0.35f))
        {
            var temp = TextRect.anchoredPosition;
            // Rises 100 units over 0.1 to 0.35. At timer 0.225, t is (0.225-0.1)/0.25 = 0.5 before
            // easing.
            temp.y = Mathf.Lerp(-100f, 0f, sm_t);
            TextRect.anchoredPosition = temp;
        }

        if (inside(0.25f, 0.45f))
        {
            // All three buttons fade together, including the hidden ones; SetActive in the message
            // box decides which are seen.
            YesImage.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), t);
            NoImage.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), t);
            OkImage.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), t);
        }

        if (inside(0.15f, 0.45f))
        {
            var temp = YesBtn.anchoredPosition;
            temp.y = Mathf.Lerp(-72f, 28f, sm_t);
            YesBtn.anchoredPosition = temp;

            temp = NoBtn.anchoredPosition;
            // The No button copies the Yes button's y, so the two move as one row.
            temp.y = YesBtn.anchoredPosition.y;
            NoBtn.anchoredPosition = temp;

            temp = OkBtn.anchoredPosition;
            // The Ok button rises the same 100 units but ends lower, at -62 rather than 28.
            temp.y = Mathf.Lerp(-162f, -62f, sm_t);
            OkBtn.anchoredPosition = temp;
        }

        // True only while playing backward as the timer reaches 0 from above, that is, when
        // closing has finished.
        if (under(0f))
        {
            mb.Kill();
        }
    }

}
