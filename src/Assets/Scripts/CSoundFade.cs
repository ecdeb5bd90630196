/*
 * Fades the AudioSource's volume in a straight line from its current level to a target over a
 * given number of seconds, stepped each frame in Update. Once the fade ends it can stop or pause
 * the source. play starts the clip from volume 0, and stop and pause fade down to 0 before acting.
 */
using UnityEngine;
using UnityEngine.UI;
public class CSoundFade : MonoBehaviour
{
    public AudioSource m_audioSource;
    public enum EFadeEndAction
    {
        NO = 0,
        PAUSE = 1,
        STOP = 2,
    }
    EFadeEndAction _action = EFadeEndAction.NO;
    float _target;
    float _origin;
    float _time;
    float _timer;
    bool _fading;
    public void play(AudioClip clip, float volume, float time)
    {
        m_audioSource.volume = 0;
        m_audioSource.clip = clip;
        fadeTo(volume, time);
        m_audioSource.Play();
        _action = EFadeEndAction.NO;
    }
    public void fadeTo(float volume, float time)
    {
        _time = time;
        _origin = m_audioSource.volume;
        _target = volume;
        _timer = 0;
        _fading = true;
        _action = EFadeEndAction.NO;
    }
    public void stop(float time)
    {
        // fadeTo resets the end action to NO, so STOP must be set after the call; the same holds
        // for PAUSE below.
        fadeTo(0, time);
        _action = EFadeEndAction.STOP;
    }
    public void pause(float time)
    {
        fadeTo(0, time);
        _action = EFadeEndAction.PAUSE;
    }
    void Update()
    {
        if (_fading)
        {
            _timer += Time.deltaTime;
            _timer = Mathf.Clamp(_timer, 0, _time);
            // A time of zero or less sets the target at once. For example, origin 0, target 1 and
            // time 2 give volume 0.25 after 0.5 s.
            m_audioSource.volume = _time > 0 ? Mathf.Lerp(_origin, _target, _timer / _time) : _target;
            if (_timer >= _time)
            {
                _fading = false;
                if (_action == EFadeEndAction.STOP)
                {
                    m_audioSource.Stop();
                }
                else if (_action == EFadeEndAction.PAUSE)
                {
                    m_audioSource.Pause();
                }
            }
        }
    }

}
