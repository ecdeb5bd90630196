/*
 * Animates one song card between two poses and pulses its button and frame while a preview plays.
 * Some caller drives anim(t) with t from 0 to 1. startPlayEffect switches the pulse on or off.
 * Update then reads the crossfade's main audio output to scale the frame.
 */
using UnityEngine;

public class CShop_Song_Pack_SubSong : MonoBehaviour {

	public Vector3 positionF, positionT;
	public Vector3 scaleF , scaleT;
	public Color colorF, colorT;
	public string loadCoverID;
	public Sprite smallCover;
	public SpriteRenderer cover;
	public CUI_Button btn;
	Transform tran;
	public AudioClip preview;
	public SpriteRenderer nameSp;
	public SpriteRenderer frame;
	bool startplay;
	CSoundCrossFade soundfade;
	// Use this for initialization
	void Start () {
		tran = transform;

		btn.gameObject.SetActive(false);
		startplay = false;

	}
	// Update is called once per frame

	void Update()
	{
		if (startplay)
		{
			// Alpha is |Time.time % 1 - 0.5| * 0.5 + 0.75, which cycles once per second between
			// 0.75 and 1. For example, time 0.0 gives 1 and time 0.5 gives 0.75.
			btn.sp.color = new Color(1, 1, 1, Mathf.Abs(Time.time % 1 - 0.5f) * 0.5f + 0.75f);

			if (soundfade != null) {
				AudioSource s = soundfade.audioMain.m_audioSource;
				float[] samples = s.GetOutputData(1024, 0);

				float total = 0;

				for (int i = 0; i < samples.Length; i += 4)
				{
					total += samples[i] * samples[i];
				}
				// Only every fourth sample is summed, so the sum is divided by Length / 4 before
				// the root. This gives the RMS of 256 samples.
				total = Mathf.Sqrt(total / samples.Length * 4);

				frame.color = new Color(1, 1, 1, total * 0.7f + 0.5f);
				// Vector3.Lerp clamps total to [0, 1], so the frame scale stays between 2.5 and
				// 2.6.
				frame.transform.localScale = Vector3.Lerp(new Vector3(2.5f, 2.5f, 2.5f), new Vector3(2.6f, 2.6f, 2.6f), total);
			}


		}


	}

	public void startPlayEffect(bool start , CSoundCrossFade fade)
	{
		
			startplay = start;
			soundfade = fade;
			// Stopping the effect puts the button and frame back to their resting look.
			if (!start)
			{
				btn.sp.color = Color.white;
				frame.color = new Color(1, 1, 1, 0.6f);
				frame.transform.localScale = new Vector3(2.5f, 2.5f, 2.5f);
			}

	}




	public void anim( float  t)
	{
		// Any call to anim cancels the playing pulse.
		startplay = false;

		tran.localPosition = Vector3.Lerp( positionF , positionT ,t);
		tran.localScale = Vector3.Lerp(scaleF, scaleT, t);
		cover.color = Color.Lerp(colorF, colorT, t);

		// t * 5 - 4 remaps the last fifth of the animation to 0..1. For example, t = 0.9 gives
		// 0.5.
		if (t > 0.8)
		{
			btn.gameObject.SetActive (true);
			btn.sp.color = Color.Lerp(new Color(1,1,1,0), Color.white,t*5f-4);
			frame.color = Color.Lerp( Color.white, new Color(1, 1, 1, 0.6f), t * 5f - 4);

			nameSp.transform.localPosition = Vector3.Lerp(new Vector3(960, -500, 5), new Vector3(960, -680, 5), t * 5f - 4 );


		}
		else
		{

			btn.gameObject.SetActive(false);
			// A lerp factor of 0 simply yields the start values, which are the hidden button,
			// white frame and upper name position.
			btn.sp.color = Color.Lerp(new Color(1, 1, 1, 0), Color.white,  0);
			frame.color = Color.Lerp(Color.white, new Color(1, 1, 1, 0.6f), 0);
			nameSp.transform.localPosition = Vector3.Lerp(new Vector3(960, -500, 5), new Vector3(960, -680, 5), 0);

		}


	}




}
