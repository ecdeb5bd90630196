/*
 * Normal pad note: a pooled three-part sprite that follows CNoteMovement, fades in as it
 * approaches, and reports its outcome to its CMP_RegionPad. Touch grading reaches it through
 * noteHit. If it passes MISS_TIME late untouched it reports a miss once, and destroy reports a
 * miss for a note leaving play ungraded. A MISS from noteHit fades it over half a second instead
 * of removing it at once. Pool respawns clear its state through restart.
 */
using UnityEngine;

public class CN_PadNormal : MonoBehaviour, INote
{
    private CMapNoteAsset _noteAsset;

    private CMP_RegionPad _pad;

    private bool _slowMiss;

    private bool _hit;

    private bool _fadeOut;

    private float _fadeTimer;

    public CNoteMovement _noteMovement;
    public SpriteRenderer m_rendL;
    public SpriteRenderer m_rendM;
    public SpriteRenderer m_rendR;

    private ENoteHitGrade gradeGot = ENoteHitGrade.NO;

    public CMapNoteAsset m_noteAsset
    {
        get
        {
            return _noteAsset;
        }
        set
        {
            _noteAsset = value;
            m_noteMovement.m_noteAsset = _noteAsset;
            // Places the note at y = position * 144 - 360 and sizes the sprite pieces to the
            // width; e.g. width 1 gives a middle scale of 64 and the right piece at 104.
            m_noteMovement.m_startLoc.y = _noteAsset.m_position * 144f - 360f;
            m_noteMovement.m_exitLoc.y = _noteAsset.m_position * 144f - 360f;
            m_noteMovement.m_endLoc.y = _noteAsset.m_position * 144f - 360f;
            m_rendM.transform.localScale = new Vector3(_noteAsset.m_width * 144f - 80f, 1f, 1f);
            m_rendR.transform.localPosition = new Vector3(_noteAsset.m_width * 144f - 40f, 0f, 0f);
        }
    }

    public bool m_noteDetection
    {
        get
        {
            // A note stops taking touches once hit, missed late or fading.
            return !_hit && !_slowMiss && !_fadeOut;
        }
    }

    public CNoteMovement m_noteMovement
    {
        get
        {
            return _noteMovement;
        }
    }

    private void Start()
    {
        m_noteMovement.m_poolObj.m_spawnedEvent += restart;
    }

    public void setup(CMP_RegionPad pad, CMapNoteAsset asset)
    {
        _pad = pad;
        m_noteAsset = asset;
        m_noteMovement.m_enterSpeed = pad.m_enterSpeed;
        m_noteMovement.m_exitSpeed = pad.m_exitSpeed;
    }

    private void restart()
    {
        _slowMiss = false;
        _hit = false;
        _fadeOut = false;
        _fadeTimer = 0f;
        gradeGot = ENoteHitGrade.NO;
    }

    public void updateNoteTime(double time)
    {
        // Auto play scores PERFECT as soon as the note's time is reached.
        if (_pad.m_autoPlay && time >= m_noteAsset.m_time)
        {
            gradeGot = ENoteHitGrade.PERFECT;
            _pad.notePerfect(this, m_noteAsset);
            destroy();
            return;
        }
        if (!_fadeOut)
        {
            // Once more than half of PREFECT_TIME late, it fades with the exit progress; before
            // that, alpha rises from 0.2 to 1 with the square root of the entry progress, e.g.
            // entry 0.25 gives 0.6.
            if (m_noteAsset.m_time - time < -CMapPlayer.PREFECT_TIME * 0.5f)
            {
                float a = 1f - m_noteMovement.m_exitingTime;
                m_rendL.color = new Color(1f, 1f, 1f, a);
                m_rendM.color = new Color(1f, 1f, 1f, a);
                m_rendR.color = new Color(1f, 1f, 1f, a);
            }
            else
            {
                float a2 = 0.8f * Mathf.Sqrt(m_noteMovement.m_enteringTime) + 0.2f;
                m_rendL.color = new Color(1f, 1f, 1f, a2);
                m_rendM.color = new Color(1f, 1f, 1f, a2);
                m_rendR.color = new Color(1f, 1f, 1f, a2);
            }
            if (!_slowMiss)
            {
                bool slowMiss = _slowMiss;
                // Comparing the flag before and after ensures the late miss is reported only on
                // the frame the note first passes MISS_TIME.
                if (m_noteAsset.m_time - time < -CMapPlayer.MISS_TIME)
                {
                    _slowMiss = true;
                }
                if (slowMiss != _slowMiss)
                {
                    _pad.noteMiss(this, m_noteAsset);
                    gradeGot = ENoteHitGrade.MISS;
                }
            }
        }
        m_noteMovement.noteSetTime(time);
        if (m_noteMovement.exited())
        {
            destroy();
        }
    }

    public bool noteHit(Touch touch, ENoteHitGrade grade)
    {
        // PERFECT and GOOD remove the note at once; MISS leaves it on screen to fade in Update. NO
        // is refused.
        if (grade == ENoteHitGrade.NO)
        {
            return false;
        }
        switch (grade)
        {
            case ENoteHitGrade.PERFECT:
                gradeGot = ENoteHitGrade.PERFECT;
                _pad.notePerfect(this, m_noteAsset);
                destroy();
                return true;
            case ENoteHitGrade.GOOD:
                gradeGot = ENoteHitGrade.GOOD;
                _pad.noteGood(this, m_noteAsset);
                destroy();
                return true;
            case ENoteHitGrade.MISS:
                gradeGot = ENoteHitGrade.MISS;
                _pad.noteMiss(this, m_noteAsset);
                _fadeOut = true;
                return true;
            default:
                return false;
        }
    }

    public void destroy()
    {
        // An ungraded note leaving play, as when resetNoteTime clears live notes, is scored as a
        // miss.
        if (gradeGot == ENoteHitGrade.NO)
        {
            gradeGot = ENoteHitGrade.MISS;
            _pad.noteMiss(this, m_noteAsset);
        }
        _pad.removeN(this);
        m_noteMovement.m_poolObj.returnToPool();
    }

    public void Update()
    {
        if (_fadeOut)
        {
            // The fade takes half a second; once it is past, destroy returns the note to the pool.
            _fadeTimer += 2f * Time.deltaTime;
            float alpha = Mathf.Clamp01(1f - _fadeTimer);
            m_rendL.color = new Color(1f, 1f, 1f, alpha);
            m_rendM.color = new Color(1f, 1f, 1f, alpha);
            m_rendR.color = new Color(1f, 1f, 1f, alpha);
            if (_fadeTimer > 1f)
            {
                destroy();
            }
        }
    }
}
