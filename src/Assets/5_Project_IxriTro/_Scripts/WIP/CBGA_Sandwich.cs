/*
 * Animates a row of sprite bars from the live audio spectrum. Each frame it splits 1024 spectrum
 * bins across the bars and averages each slice. It then eases each bar's Y scale or Y position
 * toward that level and also uses the result as the sprite's alpha.
 */
using UnityEngine;

public class CBGA_Sandwich : MonoBehaviour
{

	public AnimationMode animationMode;
	public AudioSource audioSource;
	public Transform[] bars;

	float[] dataArray;

	[Range(0.01f, 10000000f)]
	public float amplitude = 1000;

	[Range(0.01f, 10f)]
	public float power = 2;

	[Range(0.01f, 100f)]
	public float followSpeed = 10;

	public enum AnimationMode
	{
		YScale,
		YPosition

	};

	void Start ()
	{
		dataArray = new float[1024];
	}

	void Update ()
	{
		if (audioSource.isPlaying) {
			audioSource.GetSpectrumData (dataArray, 0, FFTWindow.BlackmanHarris);
			for (int i = 0; i < bars.Length; ++i) {
				float barHeight = 0;

				// The slices use integer math. With 4 bars, bar 1 sums bins 256 to 511 and divides
				// by 1024/4 = 256. With 3 bars the divisor is 341, while the last slice holds 342
				// bins.
				for (int j = 1024 * i / bars.Length; j < 1024 * (i + 1) / bars.Length; j++) {
					barHeight += dataArray [j];
				}
				barHeight /= 1024 / bars.Length;
				barHeight = Mathf.Sqrt (barHeight);



				switch (animationMode) {
				case AnimationMode.YScale:
					// The target is multiplied by the bar index i. Bar 0 therefore always targets
					// 0, and higher bars grow larger for the same level.
					barHeight = Mathf.Lerp (bars [i].localScale.y, (amplitude * (Mathf.Pow (barHeight, power)) * i), followSpeed * Time.deltaTime);

					bars [i].localScale = new Vector3 (1, barHeight, 1);
					break;
				case AnimationMode.YPosition:
					barHeight = Mathf.Lerp (bars [i].localPosition.y, (amplitude * (Mathf.Pow (barHeight, power)) * i), followSpeed * Time.deltaTime);

					bars [i].localPosition = new Vector3 (bars [i].localPosition.x, barHeight, bars [i].localPosition.z);
					break;
				}


				bars [i].GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, barHeight / 1f);
			}
		}


	}
}
