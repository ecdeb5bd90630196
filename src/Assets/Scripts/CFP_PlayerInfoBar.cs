/*
 * Draws a horizontal progress bar from a fraction clamped to 0..1.
 */
using UnityEngine;

public class CFP_PlayerInfoBar : MonoBehaviour
{
	public Transform bar;
	public Transform barM;
	public Transform barR;

	public float fraction
	{
		set
		{
			this.setFraction(value);
		}
	}

	public void setFraction(float f)
	{
		f = Mathf.Clamp01(f);
		// Below 0.2 the left cap grows with f, so f=0.1 gives a scale of 0.5. The middle stretches
		// from 0 to 452 while the right cap moves from 18 to 470, so f=0.5 gives 226 and 244.
		if (f < 0.2f)
		{
			this.bar.localScale = new Vector3(f / 0.2f, 1f, 1f);
		}
		else
		{
			this.bar.localScale = new Vector3(1f, 1f, 1f);
		}
		barM.localScale = Vector3.Lerp(new Vector3(0f, 1f, 1f), new Vector3(452f, 1f, 1f), f);
		barR.localPosition = Vector3.Lerp(new Vector3(18f, 0f, 0f), new Vector3(470f, 0f, 0f), f);
	}
}
