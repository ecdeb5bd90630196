/*
 * Drives an optional background Animation, looping Animator and particle system in step with the
 * map player, and relays play, pause, end and note judgement calls to subscribers through events.
 * Start halts all three so nothing moves before play; play syncs speed and position to the map
 * tempo and pause stops them again. Each part is skipped when unassigned.
 */
using UnityEngine;

public class CMP_BGAnim : MonoBehaviour
{
    public delegate void OnPlayEvent();

    public event OnPlayEvent onPlay;

    public delegate void OnPauseEvent();

    public event OnPauseEvent onPause;

    public delegate void OnPerfectEvent(INote note);

    public event OnPerfectEvent onPerfect;

    public delegate void OnGoodEvent(INote note);

    public event OnGoodEvent onGood;

    public delegate void OnMissEvent(INote note);

    public event OnMissEvent onMiss;

    public delegate void OnEndedEvent();

    public event OnEndedEvent onEnded;

    public Animation m_Animation;

    public Animator m_AnimatorLoop;

    public ParticleSystem m_particleSystem;

    public Camera m_camera;

    void Start()
    {
        if (m_AnimatorLoop != null)
        {
            m_AnimatorLoop.enabled = false;
        }

        if (m_Animation != null)
        {
            m_Animation.Stop();
        }

        if (m_particleSystem != null)
        {
            m_particleSystem.Pause();
        }
    }

    public void play()
    {
        if (onPlay != null)
            onPlay();

        if (m_Animation != null)
        {
            m_Animation.Rewind();
            // Speed is bars per minute over 60, i.e. bars per second, so 120 bars per minute plays
            // the clip at 2x.
            m_Animation[m_Animation.clip.name].speed = CMapPlayer.Instance.m_mapAsset.m_barPerMin / 60f;
            // A nonzero barTime seeks the clip there; at zero the map's time offset is used
            // instead, so a fresh start begins at the offset.
            if (CMapPlayer.Instance.barTime != 0)
            {
                m_Animation[m_Animation.clip.name].time = (float)CMapPlayer.Instance.barTime;
            }
            else
            {
                m_Animation[m_Animation.clip.name].time = (float)CMapPlayer.Instance.barTime + CMapPlayer.Instance.m_mapAsset.m_timeOffset;
            }
                m_Animation.Play();
        }

        if (m_AnimatorLoop != null)
        {
            m_AnimatorLoop.enabled = true;
            m_AnimatorLoop.speed = CMapPlayer.Instance.m_mapAsset.m_barPerMin / 60f;
        }

        if (m_particleSystem != null)
        {
            m_particleSystem.Play();
        }
    }

    public void pause()
    {
        if (onPause != null)
            onPause();

        if (m_Animation != null)
        {
            // Stop does not keep a position to resume from; play rewinds and seeks from barTime
            // again.
            m_Animation.Stop();
        }

        if (m_AnimatorLoop != null)
        {
            // Disabling the Animator freezes the loop until play re-enables it.
            m_AnimatorLoop.enabled = false;
        }

        if (m_particleSystem != null)
        {
            m_particleSystem.Pause();
        }
    }

    public void ended()
    {
        if (onEnded != null)
            onEnded();
    }


    /// <summary>
    /// These relays only forward judgements from the caller; with no subscribers they do nothing.
    /// </summary>
    public void notePerfect(INote note)
    {
        if (onPerfect != null)
            onPerfect(note);
    }

    public void noteGood(INote note)
    {
        if (onGood != null)
            onGood(note);
    }

    public void noteMiss(INote note)
    {
        if (onMiss != null)
            onMiss(note);
    }
}
