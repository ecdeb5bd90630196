/*
 * Opening and closing animation for the loading message box, spread over 0.6 s. The frame fades
 * and slides up, the text fades and rises, and the loading icon fades in and then travels upward
 * along loadIconMovement. Awake sets the hidden start state with speed -1, so the box must set a
 * positive speed to show it. Played backward to 0, the animation kills its message box.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUI_MessageBox_AnimLoading : CAnim
{

    [SerializeField]
    private CUI_MessageBox mb;
    [SerializeField]
    private RectTransform Frame;
    [SerializeField]
    private Image FrameImage;
    [SerializeField]
    private RectTransform TextRect;
    [SerializeField]
    private Text text;
    [SerializeField]
    private SpriteRenderer loadingIcon;
    /// <summary>
    /// Maps segment progress to the icon's travel. The default is linear from 0 to 1, so the icon
    /// moves evenly unless the curve is edited.
    /// </summary>
    [SerializeField]
    private AnimationCurve loadIconMovement = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

    void Awake()
    {
        length = 0.6f;
        timer = 0f;
        animateSpeed = -1f;
        text.color = new Color(1f, 1f, 1f, 0f);
        FrameImage.color = new Color(0f, 0f, 0f, 0f);
        Frame.anchoredPosition = new Vector3(0f, -100f, 0f);

        // These are the values Animate produces at t 0, so opening starts without a jump.
        loadingIcon.color = Color.Lerp(new Color(0f, 0f, 0f, 0f), Color.white, 0f);
        loadingIcon.transform.localPosition = Vector3.Lerp(new Vector3(0f, -60f, -5f), new Vector3(0f, 140f, -5f), loadIconMovement.Evaluate(0));

        var temp = TextRect.anchoredPosition;
        temp.y = Mathf.Lerp(-180f, -80f, 0);
        TextRect.anchoredPosition = temp;
    }

    void Update()
    {
        AnimUpdate();
    }

    public override void Animate()
    {
        if (inside(0f, 0.35f))
        {
            FrameImage.color = Color.Lerp(new Color(0f, 0f, 0f, 0f), new Color(1f, 1f, 1f, 1f), t);
        }

        if (inside(0f, 0.4f))
        {
            Frame.anchoredPosition = Vector3.Lerp(new Vector3(0f, -100f, 0f), Vector3.zero, sm_t);
        }

        if (inside(0.2f, 0.3f))
        {
            text.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), sm_t);
        }

        if (inside(0.1f, 0.35f))
        {
            var temp = TextRect.anchoredPosition;
            temp.y = Mathf.Lerp(-180f, -80f, sm_t);
            TextRect.anchoredPosition = temp;

            // The icon fades in over the same 0.1 to 0.35 window as the text moves.
            loadingIcon.color = Color.Lerp(new Color(0f, 0f, 0f, 0f), Color.white, t);
        }

        if (inside(0.1f, 0.6f))
        { loadingIcon.transform.localPosition = Vector3.Lerp(new Vector3(0f, -60f, -5f), new Vector3(0f, 140f, -5f), loadIconMovement.Evaluate(t)); }

        // Fires only while playing backward as the timer reaches 0, that is, when closing has
        // finished.
        if (under(0f))
        {
            mb.Kill();
        }
    }
}
