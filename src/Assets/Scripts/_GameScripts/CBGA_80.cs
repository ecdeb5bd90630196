/*
 * Animates bars from the shared player's audio spectrum, averaging a slice of 1024 bins per bar
 * and easing each height toward that value.
 */
using UnityEngine;

public class CBGA_80 : MonoBehaviour {
	public Transform[] bars;
	AudioSource audioSource;

	void Start () {
		for(int i=0; i<bars.Length; ++i) {
			bars[i].localScale = new Vector3(60, 0, 1);
		}

		audioSource = CSingleton<CMapPlayer>.Instance.GetComponent<AudioSource>();
	}
	
	void Update () {
		if (CSingleton<CMapPlayer>.Instance.m_isPlaying) {
			float[] samples = audioSource.GetSpectrumData(1024, 0, FFTWindow.BlackmanHarris);

			float offset;
			for(int i=0; i<bars.Length; ++i) {
				offset = 0;

				// With 8 bars, bar 1 sums bins 128 to 255 and divides by 128.
				for(int j=1024*i/bars.Length; j<1024*(i+1)/bars.Length; ++j) {
					offset += samples[j];
				}

				offset /= 1024/bars.Length;
				offset = Mathf.Sqrt(offset);
			
				bars[i].localScale = new Vector3(60, Mathf.Lerp(bars[i].localScale.y, 4700 * offset, 10*Time.deltaTime) , 1);
			}
		}
	}
}
