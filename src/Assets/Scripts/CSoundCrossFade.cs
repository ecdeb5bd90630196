/*
 * Crossfades between two CSoundFade players and can loop a section of a clip. play fades out the
 * current main player, starts the clip on the other at timeFrom, then swaps roles so audioMain
 * names the player just started; stop and pause also swap. Each frame Update checks whether the
 * main player's time has passed _timeTo, then loops or stops.
 */
using UnityEngine;

public class CSoundCrossFade : MonoBehaviour
{
    [SerializeField]
    private CSoundFade audio1;
    [SerializeField]
    private CSoundFade audio2;
    public CSoundFade audioMain;
    public CSoundFade audioSub;
    private float _timeFrom;
    private float _timeTo;
    private float _lastPlayTime;
    private float _fadeTime;
    private bool _loop;
    private float _volume;

    private void Update()
	{
		// Fires when the playback time crosses _timeTo between two frames; looping restarts
		// through play, crossfading back to _timeFrom.
		if (this._lastPlayTime < this._timeTo && this._timeTo <= this.audioMain.m_audioSource.time)
		{
			if (this._loop)
			{
				this.play(this.audioMain.m_audioSource.clip, this._timeFrom, this._timeTo, true, this._volume, this._fadeTime);
			}
			else
			{
				this.stop(this._fadeTime);
			}
		}
		if (this.audioMain != null)
		{
			this._lastPlayTime = this.audioMain.m_audioSource.time;
		}
	}

	public void play(AudioClip clip, float timeFrom, float timeTo, bool loop, float volume, float time)
	{
		// The serialized players fill audioMain and audioSub on first use.
		if (this.audioMain == null)
		{
			this.audioMain = this.audio1;
		}
		if (this.audioSub == null)
		{
			this.audioSub = this.audio2;
		}
		this.audioMain.stop(time);
		this.audioSub.play(clip, volume, time);
		this.audioSub.m_audioSource.time = timeFrom;
		this._timeFrom = timeFrom;
		this._timeTo = timeTo;
		this._lastPlayTime = 0f;
		this._fadeTime = time;
		this._loop = loop;
		this._volume = volume;
		CSoundFade oldMain = this.audioMain;
		this.audioMain = this.audioSub;
		this.audioSub = oldMain;
	}

	public void play(AudioClip clip, float timeFrom, float volume, float time)
	{
		// Plays to the end of the clip without looping.
		this.play(clip, timeFrom, clip.length, false, volume, time);
	}

	public void play(AudioClip clip, float volume, float time)
	{
		this.play(clip, 0f, volume, time);
	}

	public void stop(float time)
	{
		this.audioMain.stop(time);
		this.audioSub.stop(time);
		CSoundFade oldMain = this.audioMain;
		this.audioMain = this.audioSub;
		this.audioSub = oldMain;
	}

	public void pause(float time)
	{
		this.audioMain.pause(time);
		this.audioSub.pause(time);
		CSoundFade oldMain = this.audioMain;
		this.audioMain = this.audioSub;
		this.audioSub = oldMain;
	}

	public void fadeTo(float volume, float time)
	{
		this.audioMain.fadeTo(volume, time);
	}
}
