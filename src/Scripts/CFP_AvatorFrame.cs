/*
 * Places a frame beside an avatar and animates it between a small dialog and a full-screen player
 * panel. Update keeps the frame 10 units behind the avatar in z and calls AnimUpdate, which runs
 * Animate. The show methods record start and end values before playback. animateType selects which
 * branch of Animate runs and sets the length. When the full-screen animation runs back below zero,
 * Animate switches straight back to the dialog animation.
 */
using UnityEngine;

public class CFP_AvatorFrame : CAnim
{
	public enum SIDE { LEFT, RIGHT }

	const int animateDialog = 0;
	const int animateFullScreen = 1;
	public CFP_Avator avator;
	public CFP_AvatorContent content;
	public UnityEngine.UI.Image triangle;
	public CFP_FullPlayerInfo fullplayerInfo;
	
	SIDE _side;
	public SIDE side
	{
		get { return _side; }
		set { 
			// LEFT mirrors both wrap and body by flipping the x scale to -1.
			if (value == SIDE.RIGHT) {
                wrap.localScale = new Vector3(1, 1, 1);
                body.localScale = new Vector3(1, 1, 1);
			}
			else {
                wrap.localScale = new Vector3(-1, 1, 1);
                body.localScale = new Vector3(-1, 1, 1);
			}
			_side = value; 
		}
	}
	
	[SerializeField]
    RectTransform body;
	[SerializeField]
    RectTransform wrap;
	[SerializeField]
    RectTransform frame;
	[SerializeField]
    RectTransform arrowTran;
	
	public float arrow
	{
		get
		{
			return frame.anchoredPosition.y;
		}
		set
		{
			// The arrow's y is clamped to plus or minus (half the frame height minus 67). At a
			// height of 390 the limit is -128, so y stays within [-128, 128]. At a height of 84
			// the raw value is 25, which is forced to 0, so the arrow is pinned at 0.
			float limit = -frame.sizeDelta.y / 2f + 67;
			if (limit > 0)
				limit = 0;
			float val = Mathf.Clamp(value, limit, -limit);
			frame.anchoredPosition = new Vector2(-2, val);
		}
	}
	
	void OnEnable()
	{
        // Each enable starts in dialog mode, which sets length to 0.5.
        animateType = animateDialog;
		transform.position = avator.transform.position + new Vector3(0, 0, 10);
		
	}
	int _animateType;
	int animateType
	{
		get { return _animateType; }
		set
		{
			if(value == animateDialog)
			{
				length = 0.5f;
				_animateType = animateDialog;
			}
			else if(value == animateFullScreen)
			{
				length = 0.4f;
				_animateType = animateFullScreen;
			}
		}
	}
	Vector2 fframeSize0;
	Vector2 fframeSize1;
	Vector3 fframeLoc0;
	Vector3 fframeLoc1;
	Vector2 frameSize0;
	Vector2 frameSize1;
	float arrowLoc0;
	float arrowLoc1;
	/// <summary>
	/// This far-off start value makes the first Update always move the frame to the avatar.
	/// </summary>
	Vector3 lastavaPos = new Vector3(1e15f, 0, 0);
	void Awake()
	{
        side = SIDE.RIGHT;
		transform.position = avator.transform.position + new Vector3(0, 0, 10);

		// The frame starts at zero size until a show method animates it open.
		frameSize0 = Vector3.zero;
        frameSize1 = new Vector3(953, 390, 0);
		frame.sizeDelta = frameSize0;
    }

	void Update()
	{
        if (lastavaPos != avator.transform.position)
        {
            transform.position = avator.transform.position + new Vector3(0, 0, 10);
            lastavaPos = avator.transform.position;
        }
		AnimUpdate();
	}
	
	public void showFullPlayerContent(bool anim, float speed)
    {
        // Stops the avatar moving, makes the triangle transparent and hides the dialog content
        // before the full-screen animation.
        avator.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        triangle.color = new Color(0, 0, 0, 0);
        content.gameObject.SetActive(false);
		animateType = animateFullScreen;
        if (speed > 0)
        {
			fframeLoc1 = fframeLoc0 = frame.position;
            // The target x is on the side away from the frame's side: -960 for RIGHT and 960 for
            // LEFT. It is centered vertically, moved 500 units nearer in z and grown to 1920 by
            // 1080.
            if (side == SIDE.RIGHT)
            {
				fframeLoc1.x = -960;
            }
            else
            {
				fframeLoc1.x = 960;
            }
			fframeLoc1.y = 0;
			fframeLoc1.z -= 500;
            fframeSize0 = frame.sizeDelta;
            fframeSize1 = new Vector3(1920, 1080, 0);
            animateSpeed = speed;
            timer = 0;
        }
        else
        {
            animateSpeed = speed;
        }
    }
	public void showPlayerContent (bool anim, float speed)
	{
		fullplayerInfo.gameObject.SetActive (false);
		animateType = animateDialog;
		if (speed > 0) {
			// The frame opens toward the avatar's other screen half, so an avatar at x > 0 gets
			// LEFT.
			if (avator.transform.position.x > 0)
				side = SIDE.LEFT;
			else
				side = SIDE.RIGHT;

			float arrowLocation = 0;
			// The arrow moves toward the avatar when the avatar is near the top or bottom edge. At
			// y = 400, the space left is 140, giving -(195 - 140 + 150) = -205, which the arrow
			// setter clamps to -128 for a frame 390 high. At y = 0 the result is 0.
			if (avator.transform.position.y > 0) {
				float left = 540 - avator.transform.position.y;
				arrowLocation = -Mathf.Max (195 - left + 150, 0);
			} else {
				float left = 540 + avator.transform.position.y;
				arrowLocation = Mathf.Max (195 - left + 150, 0);
			}

			setSize (new Vector3 (953, 390, 0), arrowLocation, anim, speed);

			// These overwrite the starting values that setSize captured, so the dialog always
			// grows from an 84 by 84 box with the arrow at 0.
			frameSize0 = new Vector2(84, 84);
			arrowLoc0 = 0;
		} else {
			animateSpeed = speed;
		}
	}

	void setSize(Vector2 size, float arrowLocation, bool anim, float speed)
	{
		frameSize0 = frame.sizeDelta;
		frameSize1 = size;
		arrowLoc0 = arrow;
		arrowLoc1 = arrowLocation;
		// Without animation, the final size and arrow are applied at once.
		if (anim)
		{
			animateSpeed = speed;
		}
		else
		{
			frame.sizeDelta = frameSize1;
			arrow = arrowLoc1;
		}
	}
	public override void Animate()
	{
		if(animateType == animateDialog)
		{
			if(inside(0f, 0.4f))
			{
				frame.sizeDelta = Vector2.Lerp(frameSize0, frameSize1, sm_t);
				// Setting arrow to itself re-applies the clamp against the frame's new height as
				// the frame grows.
				arrow = arrow;
			}
			if(inside(0f, 0.5f))
			{
				arrow = Mathf.Lerp(arrowLoc0, arrowLoc1, sm_t);
				arrowTran.sizeDelta = Vector2.Lerp(new Vector2(10, 20), new Vector2(60, 55), sm_t);
			}
			if (inside(0f, 0.2f))
			{
				if (side == SIDE.RIGHT)
				{
					body.localScale = Vector3.Lerp(Vector3.zero, new Vector3(1, 1, 1), sm_t);
				}
				else
				{
					body.localScale = Vector3.Lerp(Vector3.zero, new Vector3(-1, 1, 1), sm_t);
				}
			}
			if(over(0.5f))
			{
				content.gameObject.SetActive(true);
			}
			if(animateSpeed < 0)
			{
				content.gameObject.SetActive(false);
			}
		}
		else if(animateType == animateFullScreen)
		{
			if (inside(0.1f, 0.4f))
			{
				frame.sizeDelta = Vector2.Lerp(fframeSize0, fframeSize1, qu_t);
				frame.position = Vector3.Lerp(fframeLoc0, fframeLoc1, qu_t);
			}

			if (over(0.4f))
			{
				fullplayerInfo.gameObject.SetActive(true);
			}
			if (animateSpeed < 0)
			{
				fullplayerInfo.gameObject.SetActive(false);
			}
			if (under(0))
			{
				triangle.color = Color.white;

				// Sets timer to 0.495, just under the 0.5 dialog length, and then restarts the
				// dialog through showPlayerContent at speed 2.5.
				timer = 0.495f;
				showPlayerContent(true, 2.5f);
			}
		}
	}
}
