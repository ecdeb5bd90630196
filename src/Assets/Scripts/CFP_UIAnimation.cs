using UnityEngine;

// The song select's own UI (song bar, level, page and sort buttons): slides away while the start overlay or the song list covers it, and back.
public class CFP_UIAnimation : CAnim
{
	public Vector3 hiddenOffset = new Vector3(0f, -600f, 0f);
	private Vector3 shownPos;

	private void Awake()
	{
		length = 1f;
		timer = length;
		animateSpeed = 1f;
		shownPos = transform.localPosition;
	}

	private void Update()
	{
		AnimUpdate();
	}

	public override void Animate()
	{
		if (inside(0f, length))
		{
			transform.localPosition = Vector3.Lerp(shownPos + hiddenOffset, shownPos, sm_t);
		}
	}

	public void Show(float speed, bool anim = true)
	{
		animateSpeed = speed;
		if (!anim)
		{
			timer = length;
			Animate();
		}
	}

	public void Hide(float speed, bool anim = true)
	{
		animateSpeed = -speed;
		if (!anim)
		{
			timer = 0f;
			Animate();
		}
	}
}
