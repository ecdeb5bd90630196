/*
 * Runs the mixer lane for one side. setNoteList prepares the note list and the hit region; then
 * each frame updateNoteTime spawns chain notes from the pool ahead of their time, moves the slider
 * from touches or autoplay, updates every live chain and grades the chains the slider overlaps.
 * Chains report back through notePerfect, noteGood and noteMiss, which pass each note id to
 * CMapPlayer at most once and spawn hit effects on the slider. noteCounter and lastSpawnTime are
 * shared by the spawn loops in updateNoteTime and resetNoteTime. _chains is kept in spawn order,
 * which the hit check relies on.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CMP_RegionMixer : CMP_NoteRegion {

	public CObjectPool m_pool;
	public GameObject m_slider;

	/// <summary>
	/// These are local-space y limits for the slider; lane units map to y as position*144 - 360.
	/// </summary>
	public float m_sliderUpperBound = 305;
	public float m_sliderLowerBound = -305;



	/// <summary>
	/// The authored hit region; _hitRegionInGame is the copy used at play time, with its centre x
	/// negated for the left side.
	/// </summary>
	[SerializeField] private Bounds _hitRegion;
	private Bounds _hitRegionInGame;

	private List<CMapNoteAsset> _notesList;
	private int noteCounter = 0;
	private List<INote> _chains = new List<INote>();

	public EMapPlayRegionSide side;
	public bool m_autoPlay;

	/// <summary>
	/// One flag per note, indexed by m_id, so every id must be below the note count.
	/// </summary>
	public bool[] hitNotes;

	public float m_enterSpeed = 2.0f;
	public float m_exitSpeed = 2.0f;
	private double spawnNoteTime = 2.0;
	private double lastSpawnTime = -10.0;

	/// <summary>
	/// Holds the fingerId of the last touch seen inside the hit region, or -1 when none; this lets
	/// that finger keep dragging the slider after leaving the region.
	/// </summary>
	private int _holdingFinger = -1;

	/// <summary>
	/// When this many effects are alive, the oldest are returned before a new one is added.
	/// </summary>
	public int m_maxEffect = 3;
	private Queue<CNE_MixerEffect> _effectQueue = new Queue<CNE_MixerEffect>();
	// Use this for initialization
	void Start () {

		// Both speeds are scaled by DROP_SPEED once here, and spawnNoteTime, the lead before a
		// note's time at which it spawns, is 1 / scaled enter speed; a scaled speed of 4 gives
		// 0.25 s.
		m_enterSpeed *= CMapPlayer.DROP_SPEED;
		m_exitSpeed *= CMapPlayer.DROP_SPEED;
		spawnNoteTime = 1.0f / m_enterSpeed;

	}

	// Update is called once per frame
	void Update () {
		
	}

	public void removeC(INote note) {
		_chains.Remove (note);
	}


	public override void resetNoteTime(double time) {
		// Iterates a copy because destroy calls removeC; each ungraded chain destroyed here is
		// reported as a miss.
		var chainArray = _chains.ToArray();
		foreach(var note in chainArray) {
			note.destroy();
		}
		_chains.Clear();

		// Rescans from the first note: notes at or before the new time are skipped, and those
		// within spawnNoteTime are spawned.
		noteCounter = 0;
		while(noteCounter < _notesList.Count) {
			var noteObj = _notesList[noteCounter];
			// Plays the lane animation when a note comes within spawnNoteTime + 1 and nothing has
			// spawned during the last spawnNoteTime + 1 seconds.
			if(noteObj.m_time - time < spawnNoteTime + 1 && time - lastSpawnTime > spawnNoteTime + 1) {
				lastSpawnTime = time;
				GetComponent<Animation>().Play();
			}
			// The list is taken as sorted by time, so the first note beyond the window ends the
			// scan and noteCounter stays on that note.
			if(noteObj.m_time - time > spawnNoteTime) {
				break;
			}
			if(noteObj.m_time - time > 0) {
				spawnNote(noteObj);
				lastSpawnTime = time;
			}
			++noteCounter;
		}
	}


	public override void setNoteList(CMapNoteListAsset notesList, EMapPlayRegionSide noteSide) {
		_notesList = new List<CMapNoteAsset>();
		for(int i = 0; i < notesList.m_notes.Count; ++i) {
			var noteObj = notesList.m_notes[i];
			// Any Narrow other than 100 clones the note, and the clamp caps the fraction at 1.
			// Each note is shrunk about its centre: Narrow 50 turns position 2, width 2 into
			// position 2.5, width 1, both centred on 3.
			if(CSingleton<CMapPlayer>.Instance.m_mode.Narrow != 100) {
				var narrow = Mathf.Clamp01(CSingleton<CMapPlayer>.Instance.m_mode.Narrow / 100f);
				// The changes go to a clone, not to the note held in notesList.
				noteObj = noteObj.clone();
				noteObj.m_position += noteObj.m_width * (1 - narrow) * 0.5f;
				noteObj.m_width *= narrow;
				if(noteObj.m_type == EMapNoteType.HOLD) {
					noteObj.m_subNote = noteObj.m_subNote.clone();
					noteObj.m_subNote.m_position += noteObj.m_subNote.m_width * (1 - narrow) * 0.5f;
					noteObj.m_subNote.m_width *= narrow;
				}
			}
			_notesList.Add( noteObj );
		}

		if (noteSide == EMapPlayRegionSide.LEFT) {
			// The left side mirrors the whole lane with a negative x scale, and the hit region's
			// centre x is negated to match.
			transform.localScale = new Vector3(-1, 1 ,1);
			_hitRegionInGame.center = _hitRegion.center;
			_hitRegionInGame.center = new Vector3(-1 * _hitRegionInGame.center.x, _hitRegionInGame.center.y, 0);
			side = noteSide;
			m_autoPlay = CSingleton<CMapPlayer>.Instance.m_mode.LAuto;
		}else if (noteSide == EMapPlayRegionSide.RIGHT) {
			transform.localScale = new Vector3(1, 1 ,1);
			_hitRegionInGame.center = _hitRegion.center;
			side = noteSide;
			m_autoPlay = CSingleton<CMapPlayer>.Instance.m_mode.RAuto;
		}
		_hitRegionInGame.size = _hitRegion.size;
		
		hitNotes = new bool[_notesList.Count];
		for (int i = 0 ; i < _notesList.Count ; i++) {
			hitNotes[i] = false;
		}
		
	}

	private void spawnNote(CMapNoteAsset n) {
		GameObject note = null;

		// Only CHAIN notes are spawned; other types are skipped, and the caller still advances
		// past them.
		switch(n.m_type) {
		case EMapNoteType.CHAIN:
			note = m_pool.getObject("Chain").gameObject;
			note.transform.parent = transform;
			var chain = note.GetComponent<CN_MixerChain> ();
			chain.setup(this, n);
			// _chains grows in spawn order, which follows note time.
			_chains.Add(chain);
			break;
		default:
			return;
		}
		note.SetActive(true);
	}

	public override void updateNoteTime(double time) {
		while(noteCounter < _notesList.Count) {
			var noteObj = _notesList[noteCounter];
			if(noteObj.m_time - time < spawnNoteTime + 1 && time - lastSpawnTime > spawnNoteTime + 1) {
				lastSpawnTime = time;
				GetComponent<Animation>().Play();
			}
			if(noteObj.m_time - time > spawnNoteTime) {
				break;
			}
			if(noteObj.m_time - time > 0) {
				spawnNote(noteObj);
				lastSpawnTime = time;
			}
			++noteCounter;
		}

		if(!m_autoPlay) {

			var touches = CInput.getTouches();
			var pushed = 0;
			// Every touch inside the hit region moves the slider to its y; when several touches
			// are inside, the last in the list wins.
			foreach( var touch in touches) {
				var touchPosition = CMP_Camera.g_camera.ScreenToWorldPoint(touch.position);
				touchPosition.z = 0;
				if (_hitRegionInGame.Contains (touchPosition)) {
					++pushed;
					_holdingFinger = touch.fingerId;

					var p = m_slider.transform.position;
					p.y = touchPosition.y;
					m_slider.transform.position = p;

					// The y is set in world space, then clamped in local space to the slider
					// bounds.
					p = m_slider.transform.localPosition;

					p.y = Mathf.Clamp(p.y, m_sliderLowerBound, m_sliderUpperBound);

					m_slider.transform.localPosition = p;


				}
			}
			// With no touch in the region, the held finger still drives the slider; once that
			// finger is gone it is released.
			if(pushed == 0) {
				if(_holdingFinger != -1) {
					var found = false;
					foreach( var touch in touches) {
						if(touch.fingerId == _holdingFinger)  {
							found = true;
							var touchPosition = CMP_Camera.g_camera.ScreenToWorldPoint(touch.position);
							var p = m_slider.transform.position;
							p.y = touchPosition.y;
							m_slider.transform.position = p;
							p = m_slider.transform.localPosition;
							p.y = Mathf.Clamp(p.y, m_sliderLowerBound, m_sliderUpperBound);
							m_slider.transform.localPosition = p;
							
						}
					}
					if(!found) {
						_holdingFinger = -1;
					}
				}
			}

		}
		else {
			
			//update slider position
			if(_chains.Count > 0 && _chains[0].m_noteAsset.m_time - time < 0.25) {
				var p = m_slider.transform.localPosition;
				// In autoplay the slider eases toward the centre of the first chain due within
				// 0.25 s; position 1, width 2 gives y = 144 - 360 + 144 = -72.
				p.y = Mathf.Lerp(p.y, _chains[0].m_noteAsset.m_position * 144 - 360 + _chains[0].m_noteAsset.m_width * 72, 20 * Time.deltaTime);
				m_slider.transform.localPosition = p;
			}
		}

		// A copy again, since chains destroy themselves during their own update.
		var chainArray = _chains.ToArray();
		foreach(var note in chainArray) {
			note.updateNoteTime(time);
		}

		if(!m_autoPlay) {
			checkHits((float)time);
		}
	}

	private void checkHits(float time) {

		// Converts slider y back to lane units and builds a window 220/144 wide around it; y = -72
		// gives 2, and a window from 1.236 to 2.764.
		var position = (m_slider.transform.localPosition.y + 360) / 144;

		Rect touchRect = new Rect();
		touchRect.height = 1;
		touchRect.x = position - 110 / 144f;
		touchRect.width = 220 / 144f;

		checkChainHit(time, touchRect);
	}


	private void checkChainHit(float time, Rect touchRect) {
		var chainObj = _chains.ToArray();

		// The foreach casts each INote to CN_MixerChain.
		foreach(CN_MixerChain c in chainObj) {
			if(c.m_noteDetection == false) continue;

			float noteTimeDiff = c.m_noteAsset.m_time - time;

			// Chains are in time order, so the first chain that is still too early ends the scan.
			if (noteTimeDiff > CMapPlayer.MISS_TIME) break;
			if (noteTimeDiff < -CMapPlayer.MISS_TIME) continue;
			
			Rect noteRect = new Rect(c.m_noteAsset.m_position, 0f, c.m_noteAsset.m_width, 1f);
			if(touchRect.Overlaps(noteRect)) {
				// Late notes get PERFECT, GOOD or MISS by window. Early notes are graded only if
				// within PREFECT_TIME and otherwise wait for later frames.
				if(noteTimeDiff < 0) {
					if (noteTimeDiff >= -CMapPlayer.PREFECT_TIME) {
						c.noteHit(new Touch(), ENoteHitGrade.PERFECT);
					}
					else if (noteTimeDiff >= -CMapPlayer.GOOD_TIME) {
						c.noteHit(new Touch(), ENoteHitGrade.GOOD);
					}
					else {
						c.noteHit(new Touch(), ENoteHitGrade.MISS);
					}
				}
				else {
					if (noteTimeDiff <= CMapPlayer.PREFECT_TIME) {
						c.noteHit(new Touch(), ENoteHitGrade.PERFECT);
					}
				}
			}
		}
					
	}

	private bool insertHitNote(CMapNoteAsset noteAsset) {
		// Makes each note id count once toward the player's results, however often it is reported.
		if( !hitNotes[ noteAsset.m_id] ) {
			hitNotes[noteAsset.m_id] = true;
			return true;
		}
		return false;
	}

	public void notePerfect(INote note, CMapNoteAsset noteAsset) {
		if( insertHitNote (noteAsset) ) {
			CSingleton< CMapPlayer >.Instance.mixerPrefect(note);
		}

		// In autoplay the slider snaps to the note's centre on a hit.
		if (m_autoPlay) {
			var p = m_slider.transform.localPosition;
			p.y = note.m_noteAsset.m_position * 144 - 360 + note.m_noteAsset.m_width * 72;
			m_slider.transform.localPosition = p;
		}

		// The oldest effects are returned to the pool until the queue is below m_maxEffect.
		while(_effectQueue.Count >= m_maxEffect) {
			var eff = _effectQueue.Dequeue();
			eff.m_poolObject.returnToPool();
		}

		var effObj = m_pool.getObject("Effect");

		effObj.transform.parent = m_slider.transform;
		effObj.transform.localPosition = new Vector3(0, 0, 50);
		effObj.transform.localScale = Vector3.one;

		var effObjScript = effObj.GetComponent<CNE_MixerEffect>();
		effObjScript.setUp(this);
		
		_effectQueue.Enqueue(effObjScript);
	}
	public void noteGood(INote note, CMapNoteAsset noteAsset) {
		if( insertHitNote (noteAsset) ) {
			CSingleton< CMapPlayer >.Instance.mixerGood(note);
		}

		if (m_autoPlay) {
			var p = m_slider.transform.localPosition;
			p.y = note.m_noteAsset.m_position * 144 - 360 + note.m_noteAsset.m_width * 72;
			m_slider.transform.localPosition = p;
		}

		while(_effectQueue.Count >= m_maxEffect) {
			var eff = _effectQueue.Dequeue();
			eff.m_poolObject.returnToPool();
		}
		
		var effObj = m_pool.getObject("Effect");
		
		effObj.transform.parent = m_slider.transform;
		// Same as notePerfect except for the CMapPlayer call and an effect z of 10 instead of 50.
		effObj.transform.localPosition = new Vector3(0, 0, 10);
		effObj.transform.localScale = Vector3.one;

		var effObjScript = effObj.GetComponent<CNE_MixerEffect>();
		effObjScript.setUp(this);
		
		_effectQueue.Enqueue(effObjScript);
	}

	public void noteMiss(INote note, CMapNoteAsset noteAsset) {
		if( insertHitNote (noteAsset) ) {
			CSingleton< CMapPlayer >.Instance.mixerMiss(note);
		}
	}

	public void effectRemoved(CNE_MixerEffect eff) {
		// Drops the oldest queued entry, not necessarily eff, so effects are expected to finish in
		// the order they were created.
		_effectQueue.Dequeue();
	}


	private void OnDrawGizmos() {
		Gizmos.color = Color.cyan;


		if (Application.isPlaying) {
			Gizmos.DrawWireCube (_hitRegionInGame.center, _hitRegionInGame.size);
		}else {
			// In edit mode the mirrored centre is previewed from lossyScale, matching what
			// setNoteList does at play time.
			var _hitOrignWindow = _hitRegion.center;
			_hitOrignWindow.x *= transform.lossyScale.x;
			Gizmos.DrawWireCube (_hitOrignWindow, _hitRegion.size);
		}


		// The icon offset follows the x scale, so it flips with the lane side.
		Gizmos.DrawIcon (transform.position + new Vector3 (1100 * transform.localScale.x, 0, 0), "_gizmos_mixer.png", false);
	}

	private void OnDrawGizmosSelected() {
		var color = Color.cyan;
		color.a = 0.2f;
		Gizmos.color = color;
		if (Application.isPlaying) {
			Gizmos.DrawCube (_hitRegionInGame.center, _hitRegionInGame.size);
		}else {
			var _hitOrignWindow = _hitRegion.center;
			_hitOrignWindow.x *= transform.lossyScale.x;
			Gizmos.DrawCube (_hitOrignWindow, _hitRegion.size);
		}


	}
}
