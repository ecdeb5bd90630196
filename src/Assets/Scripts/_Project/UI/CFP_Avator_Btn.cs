/*
 * Drives one avatar selection button: pressing it selects the button and passes its info to
 * onPlayerSelected, and Select switches the frame, flick and front sprites either at once or
 * through a timed animation. Select sets the base class timer and animateSpeed to play forward
 * from 0 or backward from animlength, Update forwards each frame to AnimUpdate, and Animate maps
 * the animation progress onto colours and scales.
 */
using UnityEngine;
using UnityEngine.UI;

public class CFP_Avator_Btn : CAnim
{
    [SerializeField]
    public Image baseImage;

    [SerializeField]
    public SpriteRenderer flick;

    [SerializeField]
    public Image selectedFrame;

    [SerializeField]
    public Image selectedFrameAnim;

    [SerializeField]
    public Image front;

    public CAvatorList.AvatorInfo info;

	/// <summary>
	/// Length in seconds of the select animation; Start copies it into the base length, and an
	/// animated deselect rewinds the timer to it so the animation plays backward.
	/// </summary>
	public const float animlength = 0.3f;
    public delegate void DPlayerSelected(CAvatorList.AvatorInfo i);
    public DPlayerSelected onPlayerSelected;

    /// <summary>
    /// The selected.
    /// </summary>
    private bool selected = true;

    // Use this for initialization
    private void Start()
    {
        length = animlength;
        // Flick starts fully transparent, so it only shows when an animated select flashes it
        // opaque and fades it again.
        flick.color = new Color(1, 1, 1, 0);
    }

    // Update is called once per frame
    private void Update()
    {
        AnimUpdate();
    }

    public void Pressed()
	{
		Select(true, true);
		// Fires on every press, even when the button was already selected, because Select then
		// returns early without replaying the animation.
		if (onPlayerSelected != null)
		{
			onPlayerSelected(info);
		}
	}

    public void Select(bool sel, bool anim = true)
    {
        // Because selected starts as true, a fresh button ignores Select(true) until it has been
        // deselected once.
        if (sel == selected)
            return;

        if (sel)
        {
            if (anim)
            {
                timer = 0;
                animateSpeed = 1;
                flick.gameObject.SetActive(true);
                selectedFrame.gameObject.SetActive(true);
                selectedFrameAnim.gameObject.SetActive(true);
            }
            else
            {
                selectedFrame.gameObject.SetActive(true);
                selectedFrameAnim.gameObject.SetActive(true);
            }
            // A y scale of -1 flips the front sprite vertically while selected; deselecting sets
            // it back to 1.
            front.transform.localScale = new Vector3(1, -1, 1);
        }
        else
        {
            if (anim)
            {
                timer = animlength;
                animateSpeed = -1;

                // Both frames stay active during an animated deselect so they can fade out;
                // Animate hides selectedFrame once the timer falls below 0.001.
                flick.gameObject.SetActive(false);
                selectedFrame.gameObject.SetActive(true);
                selectedFrameAnim.gameObject.SetActive(true);
            }
            else
            {
                selectedFrame.gameObject.SetActive(false);
                selectedFrameAnim.gameObject.SetActive(false);
            }
            front.transform.localScale = new Vector3(1, 1, 1);
        }
        selected = sel;
    }

    public override void Animate()
    {
        if (under(0.001f))
        {
            flick.gameObject.SetActive(false);
            selectedFrame.gameObject.SetActive(false);
        }

        if (over(0.001f))
        {
            flick.gameObject.SetActive(true);
        }

        if (inside(0.01f, animlength))
        {
            // Flick only fades and grows from scale 1 to 2 while playing forward, so a deselect
            // fades the frames without it.
            if (animateSpeed > 0)
            {
                flick.color = Color.Lerp(new Color(1, 1, 1, 1), new Color(1, 1, 1, 0), qu_t);
                flick.transform.localScale = Vector3.Lerp(new Vector3(1, 1, 1), new Vector3(2, 2, 1), qu_t * qu_t);
            }
            selectedFrame.color = Color.Lerp(new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), t);
            selectedFrame.transform.localScale = Vector3.Lerp(new Vector3(1.1f, 1.1f, 1), new Vector3(1, 1, 1), t);
            selectedFrameAnim.color = Color.Lerp(new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), t);
        }
    }

}
