/*
 * A single chain note in the mixer lane: CMP_RegionMixer takes it from the pool, calls setup, then
 * drives it each frame through updateNoteTime and, when the slider overlaps it, through noteHit.
 * Setting the note asset lays out the five sprites and the movement's y from lane units, at 144
 * units per lane step. Every ending path goes through destroy, which reports a miss if no grade
 * was recorded, unregisters the note from the mixer and returns the object to the pool. The pool's
 * spawned event then calls restart to clear state for reuse.
 */
using UnityEngine;

public class CN_MixerChain : MonoBehaviour, INote {

	private CMapNoteAsset _noteAsset;
	public CMapNoteAsset m_noteAsset {
		get {
			return _noteAsset;
		}
		set {
			_noteAsset = value;
			
			m_noteMovement.m_note = this;
			m_noteMovement.m_noteAsset = _noteAsset;
			
			// Lane position becomes local y at 144 units per step, offset by -360, so position 0
			// sits at -360 and position 2 at -72.
			m_noteMovement.m_startLoc.y = _noteAsset.m_position * 144 - 360;
			m_noteMovement.m_exitLoc.y = _noteAsset.m_position * 144 - 360;
			m_noteMovement.m_endLoc.y = _noteAsset.m_position * 144 - 360;

			{
				// The left middle segment stretches over half the width minus 60 units; width 1
				// gives scale 12, while width 0.5 gives -24 and hides the segment.
				var l = _noteAsset.m_width * 72 - 20 - 40;
				if(l > 0) {
					m_rendLM.transform.localScale = new Vector3(l, 1, 1);
					m_rendLM.gameObject.SetActive(true);
				}else {
					m_rendLM.gameObject.SetActive(false);
				}

				// The right cap sits at the far edge (width*144 - 20), and the right middle starts
				// at the centre plus 40.
				m_rendR.transform.localPosition = new Vector3( _noteAsset.m_width * 144 - 20, 0, 0);
				m_rendRM.transform.localPosition = new Vector3(_noteAsset.m_width * 72 + 40, 0, 1);
				var r = _noteAsset.m_width * 72 - 20 - 40;
				if(r > 0) {
					m_rendRM.transform.localScale = new Vector3(r, 1, 1);
					m_rendRM.gameObject.SetActive(true);
				}else {
					m_rendRM.gameObject.SetActive(false);
				}

				m_rendC.transform.localPosition = new Vector3( _noteAsset.m_width * 72.0f, 0, 0);
				
			}
		}
	}

	public SpriteRenderer m_rendL;
	public SpriteRenderer m_rendLM;
	public SpriteRenderer m_rendC;
	public SpriteRenderer m_rendRM;
	public SpriteRenderer m_rendR;

	public CNoteMovement _noteMovement;
	public CNoteMovement m_noteMovement {
		get {
			return _noteMovement;
		}
	}
	
	private CMP_RegionMixer _mixer;

	/// <summary>
	/// Set once the note is more than MISS_TIME late; the note then fades out, and m_noteDetection
	/// excludes it from hit checks.
	/// </summary>
	private bool _slowMiss = false;

	public bool m_noteDetection {
		get {
			return !_slowMiss;
		}
	}
	
	/// <summary>
	/// Stays NO until a result is reported; destroy treats NO as an unresolved note and reports it
	/// as a miss, and restart resets it.
	/// </summary>
	private ENoteHitGrade gradeGot = ENoteHitGrade.NO;
	
	public void setup(CMP_RegionMixer mixer, CMapNoteAsset asset) {
		m_noteAsset = asset;
		_mixer = mixer;
		m_noteMovement.m_enterSpeed = mixer.m_enterSpeed;
		m_noteMovement.m_exitSpeed = mixer.m_exitSpeed;
	}
	
	private void Start() {
		// Subscribed here so that each reuse from the pool resets colour, miss state and grade
		// through restart.
		m_noteMovement.m_poolObj.m_spawnedEvent += restart;
	}
	
	private void restart() {
		_slowMiss = false;
		m_rendL.color = Color.white;
		m_rendLM.color = Color.white;
		m_rendR.color = Color.white;
		m_rendRM.color = Color.white;
		m_rendC.color = Color.white;
		gradeGot = ENoteHitGrade.NO;
	}
	
	public void updateNoteTime(double time) {
		float t = (float)time;
		
		// In autoplay the note is graded perfect as soon as its time arrives, so it never reaches
		// the miss logic.
		if (_mixer.m_autoPlay && time >= m_noteAsset.m_time) {
			gradeGot = ENoteHitGrade.PERFECT;
			_mixer.notePerfect(this, m_noteAsset);
			destroy ();
			return;
		}
		
		if (_slowMiss) {
			// Fades over one second after the note time: 0.5 s late gives alpha 0.5, and 1 s or
			// more gives 0.
			float t2 = Mathf.Clamp(1 - (t - m_noteAsset.m_time), 0f, 1f);
			var c = new Color(1, 1, 1, t2);
			
			m_rendL.color = c;
			m_rendLM.color = c;
			m_rendR.color = c;
			m_rendRM.color = c;
			m_rendC.color = c;
		}else {
			// Alpha is the square root of m_enteringTime, so a value of 0.25 gives 0.5.
			var c = new Color(1, 1, 1, Mathf.Sqrt(m_noteMovement.m_enteringTime));
			
			m_rendL.color = c;
			m_rendLM.color = c;
			m_rendR.color = c;
			m_rendRM.color = c;
			m_rendC.color = c;
			
			// _slowMiss is always false in this branch, so noteMiss fires on the frame the note
			// first becomes too late; later frames take the fading branch, so the miss is reported
			// once.
			var wasMissed = _slowMiss;
			if (m_noteAsset.m_time - time < -CMapPlayer.MISS_TIME) {
				_slowMiss = true;
			}
			if( wasMissed != _slowMiss ) {
				_mixer.noteMiss(this, m_noteAsset);
				gradeGot = ENoteHitGrade.MISS;
			}
		}
		
		// Movement still advances for missed notes, so they keep scrolling until exited() is true
		// and they are destroyed.
		m_noteMovement.noteSetTime(time);
		if( m_noteMovement.exited() ) {
			destroy ();
		}
		
	}

	public bool noteHit(Touch touch, ENoteHitGrade grade) {
		// A NO grade leaves the note alive and tells the caller that nothing was hit.
		if (grade == ENoteHitGrade.NO) return false;
		
		switch (grade) {
		case ENoteHitGrade.PERFECT:
			gradeGot = ENoteHitGrade.PERFECT;
			_mixer.notePerfect(this, m_noteAsset);
			break;
		case ENoteHitGrade.GOOD:
			gradeGot = ENoteHitGrade.GOOD;
			_mixer.noteGood(this, m_noteAsset);
			break;
		case ENoteHitGrade.MISS:
			gradeGot = ENoteHitGrade.MISS;
			_mixer.noteMiss(this, m_noteAsset);
			break;
		}
		destroy();


		return true;
	}

	public void destroy() {
		// A note removed without a grade, for example by exiting or during a mixer reset, counts
		// as a miss.
		if(gradeGot == ENoteHitGrade.NO) {
			gradeGot = ENoteHitGrade.MISS;
			_mixer.noteMiss(this, m_noteAsset);
		}

		// Unregistering before the return to the pool keeps the mixer from updating a recycled
		// object.
		_mixer.removeC(this);

		m_noteMovement.m_poolObj.returnToPool();
	}
	
}
