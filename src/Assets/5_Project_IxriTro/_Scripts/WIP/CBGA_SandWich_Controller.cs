/*
 * Drives the spectrum bars and a post-process chromatic flicker from a background animation's play
 * and pause events. The events only set shouldPlay, and Update applies it each frame through
 * SetPlaying, which switches the bars and the flicker together.
 */
using UnityEngine;

public class CBGA_SandWich_Controller : MonoBehaviour {

	public IxriTroGeneralPostProcess postProcessScript;
	public CBGA_Sandwich[] audioSpectrumScripts;
	public CMP_BGAnim bgaScript;

	public bool shouldPlay = true;

	void Start () {

		postProcessScript = transform.GetComponentInChildren<IxriTroGeneralPostProcess>();
		bgaScript.onPause += this.BgaScript_onPause;
		bgaScript.onPlay += this.BgaScript_onPlay;
		
		// All bar scripts are pointed at the map player's AudioSource, so they all show the same
		// audio.
		AudioSource audioSource = CSingleton<CMapPlayer>.Instance.GetComponent<AudioSource>();
		foreach (var item in audioSpectrumScripts) {
			item.audioSource = audioSource;
		}
	}

	public void SetPlaying (bool isPlaying)
	{
		postProcessScript._Random_ChromaticAberrationFlicking = isPlaying;
		foreach (var item in audioSpectrumScripts) {
			item.enabled = isPlaying;
		}
	}

	//called when getting a onPlayEvent
	void BgaScript_onPlay ()
	{
		shouldPlay = true;
	}
	
	//called when getting a onPauseEvent
	void BgaScript_onPause ()
	{
		shouldPlay = false;
	}
	void Update ()
	{
		SetPlaying (shouldPlay);
	}
}
