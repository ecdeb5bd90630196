/*
 * Runs one piano lane of the chart player. setNoteList copies the chart's notes, optionally
 * narrows or mirrors them, and stores them in blocks of 50. Each frame, updateNoteTime moves a
 * cursor through those blocks to spawn pooled note objects shortly before their time, advances
 * every live note, and then has checkHits map touches inside the two hit regions to lane units and
 * grade nearby notes. Notes report grades back through notePerfect, noteGood and noteMiss, which
 * score each note id once via hitNotes and show a capped queue of pooled hit effects. The early
 * and late hit counters live on the CMapPlayer singleton rather than on this region.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CMP_RegionPiano : CMP_NoteRegion
{
	/// <summary>
	/// Publishes the inspector width through the static WIDTH that CNE_PianoEffect reads, and
	/// scales both speeds by the global drop speed before deriving the spawn lead time: enter speed
	/// 2 with drop speed 1 spawns notes 0.5 s ahead.
	/// </summary>
	private void Start()
	{
		CMP_RegionPiano.WIDTH = this._WIDTH;
		this._width = this._WIDTH;
		this.m_enterSpeed *= CMapPlayer.DROP_SPEED;
		this.m_exitSpeed *= CMapPlayer.DROP_SPEED;
		this.spawnNoteTime = 1f / this.m_enterSpeed;
	}

	public void removeN(INote note)
	{
		this._notesNC.Remove(note);
	}

	public void removeC(INote note)
	{
		this._notesNC.Remove(note);
	}

	/// <summary>
	/// Holds are kept in both lists, so both must drop them; otherwise checkHoldHit would keep
	/// calling holding() on a returned object.
	/// </summary>
	public void removeH(INote note)
	{
		this._holds.Remove(note);
		this._notesNC.Remove(note);
	}

	/// <summary>
	/// SUB notes are not spawned here; they are reached through a hold's m_subNote. Each other type
	/// takes an object from the pool by key and is parented under the region, so its position is
	/// relative to the lane.
	/// </summary>
	private void spawnNote(CMapNoteAsset n)
	{
		GameObject noteObject = null;
		if (n.m_type == EMapNoteType.SUB)
		{
			return;
		}
		if (n.m_type == EMapNoteType.HOLD)
		{
			noteObject = this.m_pool.getObject("Hold").gameObject;
			CN_PianoHold hold = noteObject.GetComponent<CN_PianoHold>();
			hold.setup(this, n);
			// _holds lets checkHoldHit renew every hold under a finger on each frame, not only on
			// the first touch.
			this._holds.Add(hold);
			this._notesNC.Add(hold);
		}
		if (n.m_type == EMapNoteType.NORMAL)
		{
			noteObject = this.m_pool.getObject("Normal").gameObject;
			CN_PianoNormal normal = noteObject.GetComponent<CN_PianoNormal>();
			normal.setup(this, n);
			this._notesNC.Add(normal);
		}
		else if (n.m_type == EMapNoteType.CHAIN)
		{
			noteObject = this.m_pool.getObject("Chain").gameObject;
			CN_PianoChain chain = noteObject.GetComponent<CN_PianoChain>();
			chain.setup(this, n);
			this._notesNC.Add(chain);
		}
		noteObject.transform.parent = base.transform;
		noteObject.SetActive(true);
	}

	/// <summary>
	/// Used when playback jumps: it destroys the live notes and rewinds the cursor to the first
	/// note. ToArray snapshots are taken so the loops are unaffected if destroying a note removes
	/// it from these lists. The spawn loop then replays from the start, skipping notes already past
	/// and spawning only those inside the upcoming window.
	/// </summary>
	public override void resetNoteTime(double time)
	{
		foreach (INote note in this._notesNC.ToArray())
		{
			note.destroy();
		}
		this._notesNC.Clear();
		foreach (INote hold in this._holds.ToArray())
		{
			hold.destroy();
		}
		this._holds.Clear();
		this.noteCounter = 0;
		// noteCounter is a flat index into the 50-entry blocks, so index 123 is block 2, slot 23.
		// The loop stops at the end of the chart or at the first note more than spawnNoteTime
		// ahead, so the notes are expected in time order.
		while (this._notesList.Count > this.noteCounter / 50 && this.noteCounter % 50 < this._notesList[this.noteCounter / 50].Length)
		{
			CMapNoteAsset noteAsset = this._notesList[this.noteCounter / 50][this.noteCounter % 50];
			if (noteAsset.m_time - time > this.spawnNoteTime)
			{
				break;
			}
			if (noteAsset.m_time - time > 0.0)
			{
				this.spawnNote(noteAsset);
			}
			this.noteCounter++;
		}
	}

	public override void updateNoteTime(double time)
	{
		while (this._notesList.Count > this.noteCounter / 50 && this.noteCounter % 50 < this._notesList[this.noteCounter / 50].Length)
		{
			CMapNoteAsset noteAsset = this._notesList[this.noteCounter / 50][this.noteCounter % 50];
			if (noteAsset.m_time - time > this.spawnNoteTime)
			{
				break;
			}
			if (noteAsset.m_time - time > 0.0)
			{
				this.spawnNote(noteAsset);
			}
			this.noteCounter++;
		}
		// Notes are advanced after spawning, so a note spawned this frame already gets its first
		// update at the current time.
		foreach (INote note in this._notesNC.ToArray())
		{
			note.updateNoteTime(time);
		}
		// In PAuto mode touches are not read at all.
		if (!CSingleton<CMapPlayer>.Instance.m_mode.PAuto)
		{
			this.checkHits((float)time);
		}
	}

	private void checkHits(float time)
	{
		foreach (Touch touch in CInput.getTouches())
		{
			Vector3 touchPosition = CMP_Camera.g_camera.ScreenToWorldPoint(touch.position);
			touchPosition.z = 0f;
			if (this._hitRegion1.Contains(touchPosition) || this._hitRegion2.Contains(touchPosition))
			{
				// Converts the touch into lane units from 0 to 5. With _width 1500, a touch 300
				// right of the region's centre gives (300 + 750) / 1500 * 5 = 3.5, and the touch
				// rectangle then covers 3.2 to 3.8.
				float position = touchPosition.x - base.transform.position.x + this._width / 2f;
				position = position / this._width * 5f;
				Rect touchRect = new Rect();
				touchRect.x = position - 0.3f;
				touchRect.width = 0.6f;
				touchRect.height = 1f;
				// The break on notes more than MISS_TIME ahead relies on _notesNC being in spawn
				// order, which follows chart time. Chains react to any touch phase, so sliding
				// onto them counts; normal notes and hold starts react only on a touch's first
				// frame.
				foreach (INote note in this._notesNC.ToArray())
				{
					if (!note.m_noteDetection)
					{
						continue;
					}
					float dt = note.m_noteAsset.m_time - time;
					if (dt > CMapPlayer.MISS_TIME)
					{
						break;
					}
					if (dt < -CMapPlayer.MISS_TIME)
					{
						continue;
					}
					if (note.m_noteAsset.m_type == EMapNoteType.CHAIN)
					{
						this.checkChainHit(note as CN_PianoChain, dt, time, touch, touchRect);
					}
					else if (note.m_noteAsset.m_type == EMapNoteType.NORMAL)
					{
						if (touch.phase == TouchPhase.Began)
						{
							this.checkNormalHit(note as CN_PianoNormal, dt, time, touch, touchRect);
						}
					}
					else if (note.m_noteAsset.m_type == EMapNoteType.HOLD && touch.phase == TouchPhase.Began)
					{
						this.checkHoldSingleHit(note as CN_PianoHold, dt, time, touch, touchRect);
					}
				}
				// After grading, every hold under this finger is told it is still held, whatever
				// its timing.
				this.checkHoldHit(time, touch, touchRect);
			}
		}
	}

	/// <summary>
	/// Late touches (dt below 0) are graded by lateness and always count. An early touch scores
	/// PERFECT on its first frame only if no hit has been counted yet, or if this note shares its
	/// time with the last early hit. Otherwise a chain reached within half the perfect window still
	/// scores PERFECT.
	/// </summary>
	private void checkChainHit(CN_PianoChain note, float dt, float time, Touch touch, Rect touchRect)
	{
		Rect rect = new Rect(note.m_noteAsset.m_position, 0f, note.m_noteAsset.m_width, 1f);
		if (!touchRect.Overlaps(rect))
		{
			return;
		}
		if (dt < 0f)
		{
			if (dt >= -CMapPlayer.PREFECT_TIME)
			{
				if (touch.phase == TouchPhase.Began)
				{
					this.hitCountSlowN++;
				}
				note.noteHit(touch, ENoteHitGrade.PERFECT);
			}
			else if (dt >= -CMapPlayer.GOOD_TIME)
			{
				if (touch.phase == TouchPhase.Began)
				{
					this.hitCountSlowN++;
				}
				note.noteHit(touch, ENoteHitGrade.GOOD);
			}
			else
			{
				if (touch.phase == TouchPhase.Began)
				{
					this.hitCountSlowN++;
				}
				note.noteHit(touch, ENoteHitGrade.MISS);
			}
		}
		else if (dt <= CMapPlayer.PREFECT_TIME && touch.phase == TouchPhase.Began && (this.hitCountFastN < 1 && this.hitCountSlowN < 1 || this.hitFastTime == note.m_noteAsset.m_time))
		{
			this.hitCountFastN++;
			this.hitFastTime = note.m_noteAsset.m_time;
			note.noteHit(touch, ENoteHitGrade.PERFECT);
		}
		else if (dt <= CMapPlayer.PREFECT_TIME / 2f)
		{
			note.noteHit(touch, ENoteHitGrade.PERFECT);
		}
	}

	/// <summary>
	/// The hold is marked as held before grading. The counters move only when noteHit returns true,
	/// that is, when the hold accepted the grade.
	/// </summary>
	private void checkHoldSingleHit(CN_PianoHold note, float dt, float time, Touch touch, Rect touchRect)
	{
		Rect rect = new Rect(note.m_noteAsset.m_position, 0f, note.m_noteAsset.m_width, 1f);
		bool touched = note.m_noteDetection && touchRect.Overlaps(rect);
		if (!touched)
		{
			return;
		}
		note.holding();
		if (dt < 0f)
		{
			if (dt >= -CMapPlayer.PREFECT_TIME)
			{
				if (note.noteHit(touch, ENoteHitGrade.PERFECT))
				{
					this.hitCountSlowN++;
				}
			}
			else if (dt >= -CMapPlayer.GOOD_TIME)
			{
				if (note.noteHit(touch, ENoteHitGrade.GOOD))
				{
					this.hitCountSlowN++;
				}
			}
			else if (dt >= -CMapPlayer.MISS_TIME)
			{
				if (note.noteHit(touch, ENoteHitGrade.MISS))
				{
					this.hitCountSlowN++;
				}
			}
			else
			{
				note.noteHit(touch, ENoteHitGrade.NO);
			}
		}
		else if (dt <= CMapPlayer.PREFECT_TIME)
		{
			// The && binds tighter than ||, so an early hit passes either when both counters are
			// still below 1, or when this note is at the same time as the last early hit, which
			// lets a chord of simultaneous notes all be hit early.
			if (this.hitCountFastN < 1 && this.hitCountSlowN < 1 || this.hitFastTime == note.m_noteAsset.m_time)
			{
				if (note.noteHit(touch, ENoteHitGrade.PERFECT))
				{
					this.hitCountFastN++;
					this.hitFastTime = note.m_noteAsset.m_time;
				}
			}
		}
		else if (dt <= CMapPlayer.GOOD_TIME)
		{
			if (this.hitCountFastN < 1 && this.hitCountSlowN < 1 || this.hitFastTime == note.m_noteAsset.m_time)
			{
				if (note.noteHit(touch, ENoteHitGrade.GOOD))
				{
					this.hitCountFastN++;
					this.hitFastTime = note.m_noteAsset.m_time;
				}
			}
		}
		else if (dt <= CMapPlayer.MISS_TIME)
		{
			if (this.hitCountFastN < 1 && this.hitCountSlowN < 1 || this.hitFastTime == note.m_noteAsset.m_time)
			{
				if (note.noteHit(touch, ENoteHitGrade.MISS))
				{
					this.hitCountFastN++;
					this.hitFastTime = note.m_noteAsset.m_time;
				}
			}
		}
		else
		{
			note.noteHit(touch, ENoteHitGrade.NO);
		}
	}

	/// <summary>
	/// These wrappers let the hit checks read and update the counters kept on the CMapPlayer
	/// singleton as if they were fields.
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

	private void checkHoldHit(float time, Touch touch, Rect touchRect)
	{
		foreach (CN_PianoHold hold in this._holds.ToArray())
		{
			Rect rect = new Rect(hold.m_noteAsset.m_position, 0f, hold.m_noteAsset.m_width, 1f);
			bool touched = hold.m_noteDetection && touchRect.Overlaps(rect);
			if (touched)
			{
				hold.holding();
			}
		}
	}

	/// <summary>
	/// Late touches always count toward the slow counter. Early touches pass the same gate as
	/// holds, and an early touch beyond GOOD_TIME is graded MISS.
	/// </summary>
	private void checkNormalHit(CN_PianoNormal note, float dt, float time, Touch touch, Rect touchRect)
	{
		Rect rect = new Rect(note.m_noteAsset.m_position, 0f, note.m_noteAsset.m_width, 1f);
		if (!touchRect.Overlaps(rect))
		{
			return;
		}
		if (dt < 0f)
		{
			if (dt >= -CMapPlayer.PREFECT_TIME)
			{
				this.hitCountSlowN++;
				note.noteHit(touch, ENoteHitGrade.PERFECT);
			}
			else if (dt >= -CMapPlayer.GOOD_TIME)
			{
				this.hitCountSlowN++;
				note.noteHit(touch, ENoteHitGrade.GOOD);
			}
			else
			{
				this.hitCountSlowN++;
				note.noteHit(touch, ENoteHitGrade.MISS);
			}
		}
		else if (dt <= CMapPlayer.PREFECT_TIME)
		{
			if (this.hitCountFastN < 1 && this.hitCountSlowN < 1 || this.hitFastTime == note.m_noteAsset.m_time)
			{
				this.hitCountFastN++;
				note.noteHit(touch, ENoteHitGrade.PERFECT);
				this.hitFastTime = note.m_noteAsset.m_time;
			}
		}
		else if (dt <= CMapPlayer.GOOD_TIME)
		{
			if (this.hitCountFastN < 1 && this.hitCountSlowN < 1 || this.hitFastTime == note.m_noteAsset.m_time)
			{
				this.hitCountFastN++;
				note.noteHit(touch, ENoteHitGrade.GOOD);
				this.hitFastTime = note.m_noteAsset.m_time;
			}
		}
		else if (this.hitCountFastN < 1 && this.hitCountSlowN < 1 || this.hitFastTime == note.m_noteAsset.m_time)
		{
			this.hitCountFastN++;
			note.noteHit(touch, ENoteHitGrade.MISS);
			this.hitFastTime = note.m_noteAsset.m_time;
		}
	}

	/// <summary>
	/// Narrow is a percentage. At 80, a note at 1 with width 1 shifts by 1 * 0.2 * 0.5 = 0.1 to
	/// 1.1, and its width becomes 0.8, so it stays centred. Edits go to clone() results rather than
	/// to the notes in notesList.
	/// </summary>
	public override void setNoteList(CMapNoteListAsset notesList, EMapPlayRegionSide noteSide)
	{
		List<CMapNoteAsset> list = new List<CMapNoteAsset>();
		for (int i = 0; i < notesList.m_notes.Count; i++)
		{
			CMapNoteAsset noteAsset = notesList.m_notes[i];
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
			if (CSingleton<CMapPlayer>.Instance.m_mode.Mirror)
			{
				noteAsset = noteAsset.clone();
				// Mirrors across the 5-unit lane: a note at 1 with width 1 moves to 5 - 1 - 1 = 3.
				noteAsset.m_position = 5f - noteAsset.m_position - noteAsset.m_width;
				if (noteAsset.m_type == EMapNoteType.HOLD)
				{
					noteAsset.m_subNote = noteAsset.m_subNote.clone();
					noteAsset.m_subNote.m_position = 5f - noteAsset.m_subNote.m_position - noteAsset.m_subNote.m_width;
				}
			}
			list.Add(noteAsset);
		}
		this._notesList.Clear();
		// Splits the list into blocks of 50: 120 notes give blocks of 50, 50 and 20, and exactly
		// 100 notes give two blocks of 50 because the second pass takes the else branch.
		for (int j = 0; j * 50 < list.Count; j++)
		{
			if (list.Count - (j + 1) * 50 > 0)
			{
				this._notesList.Add(new CMapNoteAsset[50]);
				list.CopyTo(j * 50, this._notesList[j], 0, 50);
			}
			else
			{
				int count = list.Count - j * 50;
				this._notesList.Add(new CMapNoteAsset[count]);
				list.CopyTo(j * 50, this._notesList[j], 0, count);
			}
		}
		// hitNotes is indexed by note id and sized to the note count, so ids are expected to be
		// below that count.
		this.hitNotes = new bool[list.Count];
		for (int k = 0; k < list.Count; k++)
		{
			this.hitNotes[k] = false;
		}
	}

	/// <summary>
	/// Returns true only the first time an id is scored, so a note that reports several grades is
	/// scored once.
	/// </summary>
	private bool insertHitNote(CMapNoteAsset noteAsset)
	{
		if (!this.hitNotes[noteAsset.m_id])
		{
			this.hitNotes[noteAsset.m_id] = true;
			return true;
		}
		return false;
	}

	public void notePerfect(INote note, CMapNoteAsset noteAsset)
	{
		if (this.insertHitNote(noteAsset))
		{
			CSingleton<CMapPlayer>.Instance.pianoPrefect(note);
		}
		// Before a new effect is added, the oldest effects are returned to the pool until the
		// queue is below m_maxEffect.
		while (this._effectQueue.Count >= this.m_maxEffect)
		{
			this._effectQueue.Dequeue().m_poolObject.returnToPool();
		}
		CObjectPoolObject effectObject = this.m_pool.getObject("PerfectHit");
		effectObject.transform.parent = base.transform;
		CNE_PianoEffect component = effectObject.GetComponent<CNE_PianoEffect>();
		component.setup(note, this);
		this._effectQueue.Enqueue(component);
	}

	public void noteGood(INote note, CMapNoteAsset noteAsset)
	{
		while (this._effectQueue.Count >= this.m_maxEffect)
		{
			this._effectQueue.Dequeue().m_poolObject.returnToPool();
		}
		if (this.insertHitNote(noteAsset))
		{
			CSingleton<CMapPlayer>.Instance.pianoGood(note);
		}
		CObjectPoolObject effectObject = this.m_pool.getObject("GoodHit");
		effectObject.transform.parent = base.transform;
		CNE_PianoEffect component = effectObject.GetComponent<CNE_PianoEffect>();
		component.setup(note, this);
		this._effectQueue.Enqueue(component);
	}

	public void noteMiss(INote note, CMapNoteAsset noteAsset)
	{
		if (this.insertHitNote(noteAsset))
		{
			CSingleton<CMapPlayer>.Instance.pianoMiss(note);
		}
		// A miss effect is shown only for notes timed after the player's barTime.
		if (note.m_noteAsset.m_time > CSingleton<CMapPlayer>.Instance.barTime)
		{
			while (this._effectQueue.Count >= this.m_maxEffect)
			{
				this._effectQueue.Dequeue().m_poolObject.returnToPool();
			}
			CObjectPoolObject effectObject = this.m_pool.getObject("MissHit");
			effectObject.transform.parent = base.transform;
			CNE_PianoEffect component = effectObject.GetComponent<CNE_PianoEffect>();
			component.setup(note, this);
			this._effectQueue.Enqueue(component);
		}
	}

	/// <summary>
	/// Called by an effect when its fade ends; it removes the head of the queue.
	/// </summary>
	public void effectRemoved(CNE_PianoEffect eff)
	{
		this._effectQueue.Dequeue();
	}

	/// <summary>
	/// Editor-only drawing of the hit regions and a lane icon.
	/// </summary>
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(this._hitRegion1.center, this._hitRegion1.size);
		Gizmos.DrawWireCube(this._hitRegion2.center, this._hitRegion2.size);
		Gizmos.DrawIcon(base.transform.position + new Vector3(0f, -600f, 0f), "_gizmos_piano.png", false);
	}

	private void OnDrawGizmosSelected()
	{
		Color color = Color.yellow;
		color.a = 0.2f;
		Gizmos.color = color;
		Gizmos.DrawCube(this._hitRegion1.center, this._hitRegion1.size);
		Gizmos.DrawCube(this._hitRegion2.center, this._hitRegion2.size);
	}

	public CObjectPool m_pool;

	[SerializeField]
	private Bounds _hitRegion1;

	[SerializeField]
	private Bounds _hitRegion2;

	/// <summary>
	/// Flat index of the next chart note to consider for spawning.
	/// </summary>
	private int noteCounter;

	private readonly List<CMapNoteAsset[]> _notesList = new List<CMapNoteAsset[]>();

	public float m_enterSpeed = 2f;

	public float m_exitSpeed = 2f;

	public float _WIDTH = 1500f;

	/// <summary>
	/// Static so that CNE_PianoEffect can size itself without a reference to a region.
	/// </summary>
	public static float WIDTH = 1500f;

	private float _width;

	/// <summary>
	/// Live spawned notes of every type, in spawn order.
	/// </summary>
	private readonly List<INote> _notesNC = new List<INote>();

	private readonly List<INote> _holds = new List<INote>();

	public bool[] hitNotes;

	private readonly Queue<CNE_PianoEffect> _effectQueue = new Queue<CNE_PianoEffect>();

	/// <summary>
	/// Overwritten in Start with the reciprocal of the scaled enter speed.
	/// </summary>
	private float spawnNoteTime = 2f;

	public int m_maxEffect = 5;
}
