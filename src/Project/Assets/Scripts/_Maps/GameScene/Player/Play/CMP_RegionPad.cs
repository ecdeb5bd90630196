/*
 * Drives one side's pad lane of a rhythm chart. setNoteList prepares the chart notes.
 * resetNoteTime and updateNoteTime pull notes from that list into pooled note objects shortly
 * before their time and advance them, and checkHits turns touches inside the hit bounds into
 * graded hits. Notes report their outcome back through notePerfect, noteGood and noteMiss, which
 * score each note id once via hitNotes and show a pooled hit effect, keeping at most m_maxEffect
 * alive. The early and late hit counters live on the CMapPlayer singleton, so every instance reads
 * and writes the same values, and setNoteList must run before either time method because both read
 * _notesList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CMP_RegionPad : CMP_NoteRegion
{
    /// <summary>
    /// Pool supplying note objects under the keys Normal and Hold and effect objects under
    /// PerfectHit, GoodHit and MissHit.
    /// </summary>
    public CObjectPool m_pool;
    /// <summary>
    /// Every live spawned note, holds included, in spawn order; checkHits relies on this order to
    /// stop at the first note too far ahead.
    /// </summary>
    private List<INote> _normals = new List<INote>();
    /// <summary>
    /// Live hold notes only; each is also in _normals, which is why removeH takes it out of both.
    /// </summary>
    private List<INote> _holds = new List<INote>();
    /// <summary>
    /// Live hit effects, oldest first; its length is held at or below m_maxEffect by evicting from
    /// the head.
    /// </summary>
    private Queue<CNE_PadEffect> _effectQueue = new Queue<CNE_PadEffect>();
    /// <summary>
    /// Seconds before a note's time at which it is spawned; Start replaces the default with 1 /
    /// m_enterSpeed.
    /// </summary>
    private double spawnNoteTime = 2.0;
    /// <summary>
    /// Game time of the last spawn or lane animation; starting far in the past lets the first
    /// approaching note trigger the animation.
    /// </summary>
    private double lastSpawnTime = -10.0;
    public float m_enterSpeed = 2f;
    public float m_exitSpeed = 2f;
    public int m_maxEffect = 3;
    [SerializeField]
    private Bounds _hitRegion;
    private Bounds _hitRegionInGame;
    private List<CMapNoteAsset> _notesList;
    /// <summary>
    /// Index in _notesList of the next note not yet spawned or passed over.
    /// </summary>
    private int noteCounter;
    public EMapPlayRegionSide side;
    public bool m_autoPlay;
    /// <summary>
    /// One flag per note, indexed by the note's m_id, set once that note has been scored.
    /// </summary>
    public bool[] hitNotes;

    private void Start()
    {
        // Both speeds are scaled by the global drop speed before the lead time is derived; e.g.
        // m_enterSpeed 2 with a DROP_SPEED of 1 gives spawnNoteTime 0.5 s.
        m_enterSpeed *= CMapPlayer.DROP_SPEED;
        m_exitSpeed *= CMapPlayer.DROP_SPEED;
        spawnNoteTime = 1f / m_enterSpeed;
    }

    private void Update()
    {
    }

    /// <summary>
    /// Takes a pooled object for NORMAL or HOLD notes, parents it to the pad, sets it up and
    /// activates it; any other type, such as SUB, spawns nothing, though callers still advance past
    /// it.
    /// </summary>
    private void spawnNote(CMapNoteAsset n)
    {
        GameObject noteObject = null;
        if (n.m_type == EMapNoteType.NORMAL)
        {
            noteObject = m_pool.getObject("Normal").gameObject;
            noteObject.transform.parent = transform;
            CN_PadNormal normal = noteObject.GetComponent<CN_PadNormal>();
            normal.setup(this, n);
            _normals.Add(normal);
            noteObject.SetActive(true);
        }
        else if (n.m_type == EMapNoteType.HOLD)
        {
            noteObject = m_pool.getObject("Hold").gameObject;
            noteObject.transform.parent = transform;
            noteObject.transform.localScale = Vector3.one;
            CN_PadHold hold = noteObject.GetComponent<CN_PadHold>();
            hold.setup(this, n);
            _holds.Add(hold);
            // A hold is tracked in both lists so the per-note update and the timed hit scan over
            // _normals reach it too.
            _normals.Add(hold);
            noteObject.SetActive(true);
        }
    }

    /// <summary>
    /// Rebuilds the live notes for a jump to time: every live note is destroyed, then the list is
    /// rescanned from the start, passing over notes whose time has gone and spawning those due
    /// within spawnNoteTime.
    /// </summary>
    public override void resetNoteTime(double time)
    {
        // Iterates a copy because destroy calls back into removeN or removeH, which edit these
        // lists; on a CN_PadNormal not yet graded, destroy also reports a miss.
        foreach (INote note in _normals.ToArray())
        {
            note.destroy();
        }
        _normals.Clear();
        foreach (INote hold in _holds.ToArray())
        {
            hold.destroy();
        }
        _holds.Clear();
        noteCounter = 0;
        while (noteCounter < _notesList.Count)
        {
            CMapNoteAsset noteAsset = _notesList[noteCounter];
            // The scan stops at the first note beyond the lead window, so _notesList must be
            // ordered by m_time.
            if (noteAsset.m_time - time > spawnNoteTime)
            {
                break;
            }
            // Notes at or before time are passed over without spawning; e.g. at time 10 with a 0.5
            // s window, a note at 9.8 is skipped, 10.3 is spawned and 10.7 ends the scan.
            if (noteAsset.m_time - time > 0.0)
            {
                spawnNote(noteAsset);
                lastSpawnTime = time;
            }
            noteCounter++;
        }
    }

    /// <summary>
    /// Per-frame step: spawns newly due notes, lets every live note update itself, then grades
    /// touches unless this side is on auto play.
    /// </summary>
    public override void updateNoteTime(double time)
    {
        while (noteCounter < _notesList.Count)
        {
            CMapNoteAsset noteAsset = _notesList[noteCounter];
            // Plays the lane animation when a non-SUB note is within spawnNoteTime + 1 s and
            // nothing was spawned or animated for longer than that; with a 0.5 s window this fires
            // once after a gap of over 1.5 s, since resetting lastSpawnTime blocks a repeat.
            if (noteAsset.m_type != EMapNoteType.SUB && noteAsset.m_time - time < spawnNoteTime + 1.0 && time - lastSpawnTime > spawnNoteTime + 1.0)
            {
                lastSpawnTime = time;
                GetComponent<Animation>().Play();
            }
            if (noteAsset.m_time - time > spawnNoteTime)
            {
                break;
            }
            if (noteAsset.m_time - time > 0.0)
            {
                spawnNote(noteAsset);
                lastSpawnTime = time;
            }
            noteCounter++;
        }
        // Iterates a copy because notes can destroy themselves and leave the list during their
        // update.
        foreach (INote note in _normals.ToArray())
        {
            note.updateNoteTime(time);
        }
        if (!m_autoPlay)
        {
            checkHits((float)time);
        }
    }

    /// <summary>
    /// These three properties proxy counters on the CMapPlayer singleton: hitCountFastN counts
    /// accepted early hits, hitCountSlowN late ones, and hitFastTime holds the note time of the
    /// last accepted early hit.
    /// </summary>
    private int hitCountSlowN
    {
        get
        {
            return CSingleton<CMapPlayer>.Instance.hitCountSlowN;
        }
        set
        {
            CSingleton<CMapPlayer>.Instance.hitCountSlowN = value;
        }
    }

    private float hitFastTime
    {
        get
        {
            return CSingleton<CMapPlayer>.Instance.hitFastTime;
        }
        set
        {
            CSingleton<CMapPlayer>.Instance.hitFastTime = value;
        }
    }

    private int hitCountFastN
    {
        get
        {
            return CSingleton<CMapPlayer>.Instance.hitCountFastN;
        }
        set
        {
            CSingleton<CMapPlayer>.Instance.hitCountFastN = value;
        }
    }

    /// <summary>
    /// For each touch inside the hit bounds, grades the time-windowed notes it overlaps, then marks
    /// every overlapping hold as held.
    /// </summary>
    private void checkHits(float time)
    {
        foreach (Touch touch in CInput.getTouches())
        {
            Vector3 point = CMP_Camera.g_camera.ScreenToWorldPoint(touch.position);
            point.z = 0f;
            if (!_hitRegionInGame.Contains(point))
            {
                continue;
            }
            // Maps world y to lane units, the inverse of the note placement m_position * 144 -
            // 360; a touch level with the pad origin gives 2.5, so touchRect covers lanes 2.2 to
            // 2.8. Only x matters in the overlap test since both rects span y 0 to 1.
            float position = (point.y - base.transform.position.y + 360f) / 144f;
            Rect touchRect = default(Rect);
            touchRect.x = position - 0.3f;
            touchRect.width = 0.6f;
            touchRect.height = 1f;
            foreach (INote note in _normals.ToArray())
            {
                if (!note.m_noteDetection)
                {
                    continue;
                }
                float dt = note.m_noteAsset.m_time - time;
                // Later notes are further ahead still, so the scan ends at the first note more
                // than MISS_TIME ahead; notes more than MISS_TIME late are passed over.
                if (dt > CMapPlayer.MISS_TIME)
                {
                    break;
                }
                if (dt < -CMapPlayer.MISS_TIME)
                {
                    continue;
                }
                if (note.m_noteAsset.m_type == EMapNoteType.NORMAL)
                {
                    checkNormalHit(note as CN_PadNormal, dt, time, touch, touchRect);
                }
                else if (note.m_noteAsset.m_type == EMapNoteType.HOLD)
                {
                    checkHoldSingleHit(note as CN_PadHold, dt, time, touch, touchRect);
                }
            }
            // Runs for all holds regardless of timing, so a touch kept on a hold after its start
            // keeps it held.
            checkHoldHit(time, touch, touchRect);
        }
    }

    /// <summary>
    /// Grades a hold's first contact; unlike normal notes any touch phase counts, and the hold is
    /// marked held before grading. The counters rise only when noteHit accepts the grade.
    /// </summary>
    private void checkHoldSingleHit(CN_PadHold note, float dt, float time, Touch touch, Rect touchRect)
    {
        Rect rect = new Rect(note.m_noteAsset.m_position, 0f, note.m_noteAsset.m_width, 1f);
        if (!note.m_noteDetection || !touchRect.Overlaps(rect))
        {
            return;
        }
        note.holding();
        // Late contact is graded by how far past the note time it is: PERFECT within PREFECT_TIME,
        // then GOOD within GOOD_TIME, then MISS within MISS_TIME.
        if (dt < 0f)
        {
            if (dt >= -CMapPlayer.PREFECT_TIME)
            {
                if (note.noteHit(touch, ENoteHitGrade.PERFECT))
                {
                    hitCountSlowN++;
                }
            }
            else if (dt >= -CMapPlayer.GOOD_TIME)
            {
                if (note.noteHit(touch, ENoteHitGrade.GOOD))
                {
                    hitCountSlowN++;
                }
            }
            else if (dt >= -CMapPlayer.MISS_TIME)
            {
                if (note.noteHit(touch, ENoteHitGrade.MISS))
                {
                    hitCountSlowN++;
                }
            }
            else
            {
                note.noteHit(touch, ENoteHitGrade.NO);
            }
        }
        else if (dt <= CMapPlayer.PREFECT_TIME)
        {
            // An early contact counts only while no early or late hit has been counted yet, or
            // when this note has the same time as the last accepted early hit, so several notes at
            // one time can all be taken early.
            if ((hitCountFastN < 1 && hitCountSlowN < 1) || hitFastTime == note.m_noteAsset.m_time)
            {
                if (note.noteHit(touch, ENoteHitGrade.PERFECT))
                {
                    hitCountFastN++;
                    hitFastTime = note.m_noteAsset.m_time;
                }
            }
        }
        else if (dt <= CMapPlayer.GOOD_TIME)
        {
            if ((hitCountFastN < 1 && hitCountSlowN < 1) || hitFastTime == note.m_noteAsset.m_time)
            {
                if (note.noteHit(touch, ENoteHitGrade.GOOD))
                {
                    hitCountFastN++;
                    hitFastTime = note.m_noteAsset.m_time;
                }
            }
        }
        else if (dt <= CMapPlayer.MISS_TIME)
        {
            if ((hitCountFastN < 1 && hitCountSlowN < 1) || hitFastTime == note.m_noteAsset.m_time)
            {
                if (note.noteHit(touch, ENoteHitGrade.MISS))
                {
                    hitCountFastN++;
                    hitFastTime = note.m_noteAsset.m_time;
                }
            }
        }
        else
        {
            note.noteHit(touch, ENoteHitGrade.NO);
        }
    }

    /// <summary>
    /// Grades a normal note only on the touch's first frame (TouchPhase.Began) and only if it
    /// overlaps the note's lanes. Late hits always count: PERFECT, then GOOD, and otherwise MISS,
    /// since checkHits already drops anything over MISS_TIME late.
    /// </summary>
    public void checkNormalHit(CN_PadNormal note, float dt, float time, Touch touch, Rect touchRect)
    {
        if (touch.phase != TouchPhase.Began || !note.m_noteDetection)
        {
            return;
        }
        Rect rect = new Rect(note.m_noteAsset.m_position, 0f, note.m_noteAsset.m_width, 1f);
        if (!touchRect.Overlaps(rect))
        {
            return;
        }
        if (dt < 0f)
        {
            if (dt >= -CMapPlayer.PREFECT_TIME)
            {
                hitCountSlowN++;
                note.noteHit(touch, ENoteHitGrade.PERFECT);
            }
            else if (dt >= -CMapPlayer.GOOD_TIME)
            {
                hitCountSlowN++;
                note.noteHit(touch, ENoteHitGrade.GOOD);
            }
            else
            {
                hitCountSlowN++;
                note.noteHit(touch, ENoteHitGrade.MISS);
            }
        }
        else if (dt <= CMapPlayer.PREFECT_TIME)
        {
            // Early hits pass the same gate as holds; beyond GOOD_TIME early the hit still counts,
            // graded MISS.
            if ((hitCountFastN < 1 && hitCountSlowN < 1) || hitFastTime == note.m_noteAsset.m_time)
            {
                hitCountFastN++;
                note.noteHit(touch, ENoteHitGrade.PERFECT);
                hitFastTime = note.m_noteAsset.m_time;
            }
        }
        else if (dt <= CMapPlayer.GOOD_TIME)
        {
            if ((hitCountFastN < 1 && hitCountSlowN < 1) || hitFastTime == note.m_noteAsset.m_time)
            {
                hitCountFastN++;
                note.noteHit(touch, ENoteHitGrade.GOOD);
                hitFastTime = note.m_noteAsset.m_time;
            }
        }
        else if ((hitCountFastN < 1 && hitCountSlowN < 1) || hitFastTime == note.m_noteAsset.m_time)
        {
            hitCountFastN++;
            note.noteHit(touch, ENoteHitGrade.MISS);
            hitFastTime = note.m_noteAsset.m_time;
        }
    }

    /// <summary>
    /// Keeps every detecting hold under this touch's lanes marked as held.
    /// </summary>
    private void checkHoldHit(float time, Touch touch, Rect touchRect)
    {
        foreach (CN_PadHold hold in _holds.ToArray())
        {
            Rect rect = new Rect(hold.m_noteAsset.m_position, 0f, hold.m_noteAsset.m_width, 1f);
            if (hold.m_noteDetection && touchRect.Overlaps(rect))
            {
                hold.holding();
            }
        }
    }

    /// <summary>
    /// Callbacks notes use when they leave play; removeH clears both lists because holds live in
    /// both.
    /// </summary>
    public void removeN(INote note)
    {
        _normals.Remove(note);
    }

    public void removeH(INote note)
    {
        _holds.Remove(note);
        _normals.Remove(note);
    }

    /// <summary>
    /// Builds the working note list, applies the Narrow mode setting, orients the pad for its side
    /// and clears the scored flags.
    /// </summary>
    public override void setNoteList(CMapNoteListAsset notesList, EMapPlayRegionSide noteSide)
    {
        _notesList = new List<CMapNoteAsset>();
        for (int i = 0; i < notesList.m_notes.Count; i++)
        {
            CMapNoteAsset noteAsset = notesList.m_notes[i];
            // Narrow below 100 shrinks each note around its centre; e.g. Narrow 50 turns position
            // 1, width 2 into position 1.5, width 1, keeping the centre at 2. Values over 100
            // clamp to 1 and leave the width unchanged. Holds get the same change on their sub
            // note.
            if (CSingleton<CMapPlayer>.Instance.m_mode.Narrow != 100)
            {
                float narrow = Mathf.Clamp01(CSingleton<CMapPlayer>.Instance.m_mode.Narrow / 100f);
                noteAsset = noteAsset.clone();
                noteAsset.m_position += noteAsset.m_width * (1f - narrow) * 0.5f;
                noteAsset.m_width *= narrow;
                if (noteAsset.m_type == EMapNoteType.HOLD)
                {
                    noteAsset.m_subNote = noteAsset.m_subNote.clone();
                    noteAsset.m_subNote.m_position += noteAsset.m_subNote.m_width * (1f - narrow) * 0.5f;
                    noteAsset.m_subNote.m_width *= narrow;
                }
            }
            _notesList.Add(noteAsset);
        }
        if (noteSide == EMapPlayRegionSide.LEFT)
        {
            // The left side mirrors the pad in x and negates the hit bounds' x centre to match;
            // auto play is taken per side from the mode.
            base.transform.localScale = new Vector3(-1f, 1f, 1f);
            _hitRegionInGame.center = _hitRegion.center;
            _hitRegionInGame.center = new Vector3(-1f * _hitRegionInGame.center.x, _hitRegionInGame.center.y, 0f);
            side = noteSide;
            m_autoPlay = CSingleton<CMapPlayer>.Instance.m_mode.LAuto;
        }
        else if (noteSide == EMapPlayRegionSide.RIGHT)
        {
            base.transform.localScale = new Vector3(1f, 1f, 1f);
            _hitRegionInGame.center = _hitRegion.center;
            side = noteSide;
            m_autoPlay = CSingleton<CMapPlayer>.Instance.m_mode.RAuto;
        }
        // hitNotes gets one slot per note, so every m_id must be below the note count.
        _hitRegionInGame.size = _hitRegion.size;
        hitNotes = new bool[_notesList.Count];
        for (int j = 0; j < _notesList.Count; j++)
        {
            hitNotes[j] = false;
        }
    }

    /// <summary>
    /// Returns true only the first time a note id is scored, so a note reported more than once
    /// reaches CMapPlayer once.
    /// </summary>
    private bool insertHitNote(CMapNoteAsset noteAsset)
    {
        if (!hitNotes[noteAsset.m_id])
        {
            hitNotes[noteAsset.m_id] = true;
            return true;
        }
        return false;
    }

    public void notePerfect(INote note, CMapNoteAsset noteAsset)
    {
        if (insertHitNote(noteAsset))
        {
            CSingleton<CMapPlayer>.Instance.padPrefect(note);
        }
        // Returns the oldest effects to the pool until a slot is free, keeping at most m_maxEffect
        // live.
        while (_effectQueue.Count >= m_maxEffect)
        {
            _effectQueue.Dequeue().m_poolObject.returnToPool();
        }
        CObjectPoolObject effectObject = m_pool.getObject("PerfectHit");
        effectObject.transform.parent = base.transform;
        CNE_PadEffect component = effectObject.GetComponent<CNE_PadEffect>();
        component.setup(note, this);
        _effectQueue.Enqueue(component);
    }

    public void noteGood(INote note, CMapNoteAsset noteAsset)
    {
        while (_effectQueue.Count >= m_maxEffect)
        {
            _effectQueue.Dequeue().m_poolObject.returnToPool();
        }
        if (insertHitNote(noteAsset))
        {
            CSingleton<CMapPlayer>.Instance.padGood(note);
        }
        CObjectPoolObject effectObject = m_pool.getObject("GoodHit");
        effectObject.transform.parent = base.transform;
        CNE_PadEffect component = effectObject.GetComponent<CNE_PadEffect>();
        component.setup(note, this);
        _effectQueue.Enqueue(component);
    }

    public void noteMiss(INote note, CMapNoteAsset noteAsset)
    {
        if (insertHitNote(noteAsset))
        {
            CSingleton<CMapPlayer>.Instance.padMiss(note);
        }
        // The miss effect is shown only for notes later than CMapPlayer's barTime; the miss itself
        // is scored either way.
        if (note.m_noteAsset.m_time > CSingleton<CMapPlayer>.Instance.barTime)
        {
            while (_effectQueue.Count >= m_maxEffect)
            {
                _effectQueue.Dequeue().m_poolObject.returnToPool();
            }
            CObjectPoolObject effectObject = m_pool.getObject("MissHit");
            effectObject.transform.parent = base.transform;
            CNE_PadEffect component = effectObject.GetComponent<CNE_PadEffect>();
            component.setup(note, this);
            _effectQueue.Enqueue(component);
        }
    }

    /// <summary>
    /// Drops the queue head rather than eff itself; this matches because every effect lasts the
    /// same 0.4 s and is queued in start order, and evicted effects were already dequeued.
    /// </summary>
    public void effectRemoved(CNE_PadEffect eff)
    {
        _effectQueue.Dequeue();
    }

    /// <summary>
    /// Editor drawing of the hit area; outside play mode the authored centre x is multiplied by the
    /// pad's world x scale to preview the mirrored left side.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        if (Application.isPlaying)
        {
            Gizmos.DrawWireCube(_hitRegionInGame.center, _hitRegionInGame.size);
        }
        else
        {
            Vector3 center = _hitRegion.center;
            center.x *= base.transform.lossyScale.x;
            Gizmos.DrawWireCube(center, _hitRegion.size);
        }
        // The icon sits 1100 units along the pad's local x direction, so it flips with the side.
        Gizmos.DrawIcon(base.transform.position + new Vector3(1100f * base.transform.localScale.x, 0f, 0f), "_gizmos_pad.png", false);
    }

    private void OnDrawGizmosSelected()
    {
        Color color = Color.green;
        color.a = 0.2f;
        Gizmos.color = color;
        if (Application.isPlaying)
        {
            Gizmos.DrawCube(_hitRegionInGame.center, _hitRegionInGame.size);
        }
        else
        {
            Vector3 center = _hitRegion.center;
            center.x *= base.transform.lossyScale.x;
            Gizmos.DrawCube(center, _hitRegion.size);
        }
    }
}
