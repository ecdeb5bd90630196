/*
 * Clamped smoothstep easing, 3t²−2t³; for example t=0.5 gives 0.5.
 */
using UnityEngine;

public class CMath : MonoBehaviour {

	public static float smLerp(float t)
	{
		return Mathf.Clamp01(3*t*t - 2*t*t*t);
	}

}
