/*
 * Animates a start button made of three sprites on a CAnim timer: the icon scales and fades with a
 * curve chosen by the sign of animateSpeed, the base swells and fades, and the caption shrinks and
 * fades. Show picks the direction and toggles the collider so the button can be pressed only while
 * shown.
 */
using UnityEngine;

public class CFP_StartBtn_Anim : CAnim {
	public SpriteRenderer spriteRend;
	public SpriteRenderer baseSP;
	public SpriteRenderer captionSP;
	public Collider2D coll;

	public override void Animate(){
		if(animateSpeed>0 && inside(0,0.2f))
		{
			spriteRend.transform.localScale = Vector3.Lerp(new Vector3(1,1,1), new Vector3(0.2f,0.2f,0.2f), t*t*t);
			spriteRend.color = Color.Lerp(new Color(1,1,1,1), new Color(1,1,1,0), t*t);
		}
		if(animateSpeed<0 && inside(0f,0.2f))
		{
			spriteRend.transform.localScale = Vector3.Lerp(new Vector3(1,1,1), new Vector3(2,2,2), t*t*t);
			spriteRend.color = Color.Lerp(new Color(1,1,1,1), new Color(1,1,1,0), t*t);
		}

		// The base and caption start moving 0.05 into the clip, after the icon has begun.
		if (inside (0.05f, length)) {
			baseSP.transform.localScale = Vector3.Lerp(new Vector3(1,1,1), new Vector3(1.5f,1.5f,1.5f), t*t*t);
			baseSP.color = Color.Lerp(new Color(1,1,1,1), new Color(1,1,1,0), t*t);
			
			captionSP.transform.localScale = Vector3.Lerp(new Vector3(1,1,1), new Vector3(0.2f,0.2f,0f), t*t);
		}
		if (inside (0.05f, 0.2f))
		{
			captionSP.color = Color.Lerp(new Color(1,1,1,1), new Color(1,1,1,0), t);
		}
	}

	void Start () {
		// Snaps to the hidden pose first, then sets a negative speed from there.
		length = 0.25f;
		Show (false, false);
		Show (true,true);
	}
	
	void Update () {
		AnimUpdate ();
	}

	public void Show(bool on, bool anim)
	{
		if (anim)
		{
			if (on)
			{
				coll.enabled = true;
				animateSpeed = -1f;
			}
			else
			{
				coll.enabled = false;
				animateSpeed = 1f;
			}
		}
		else
		{
			if (on)
			{
				coll.enabled = true;
				// Without animation the timer is placed just inside one end of the clip and
				// Animate applies that pose at once.
				timer = 0.001f;
				animateSpeed = -1f;
				Animate();
			}
			else
			{
				timer = length - 0.001f;
				animateSpeed = 1f;
				Animate();
				// When hiding, the collider is turned off only after the pose is applied.
				coll.enabled = false;
			}
		}
	}
}
