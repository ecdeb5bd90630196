/*
 * Handles a pooled single-tap piano note. setup sets its three sprites and lane path,
 * updateNoteTime moves it and reports a late miss, and noteHit grades a touch. Perfect and good
 * end the note at once through destroy. A MISS touch leaves it on screen, and Update fades it over
 * half a second before destroying it. restart is hooked to the pool's spawn event and clears the
 * flags and colours for reuse.
 */
using UnityEngine;

public class CN_PianoNormal : MonoBehaviour, INote
{
	private CMapNoteAsset _noteAsset;
	public CMapNoteAsset m_noteAsset { 
		get{ return _noteAsset; } 
		set{ 
			_noteAsset = value; 
			m_noteMovement.m_note		= this; 
			m_noteMovement.m_noteAsset	= _noteAsset; 
			// Lane x is -WIDTH/2 plus position fifths of WIDTH, so position 0 sits at -WIDTH/2.
			// Start, exit and end share that x.
			m_noteMovement.m_startLoc.x	= _noteAsset.m_position * CMP_RegionPiano.WIDTH/5 - CMP_RegionPiano.WIDTH/2;
			m_noteMovement.m_exitLoc.x	= _noteAsset.m_position * CMP_RegionPiano.WIDTH/5 - CMP_RegionPiano.WIDTH/2;
			m_noteMovement.m_endLoc.x	= _noteAsset.m_position * CMP_RegionPiano.WIDTH/5 - CMP_RegionPiano.WIDTH/2;
			// The middle sprite spans the full width less 80 units, and the right cap sits 40
			// units inside the right edge. Width 1 gives a WIDTH/5 - 80 strip.
			m_rendM.transform.localScale = new Vector3(_noteAsset.m_width * (CMP_RegionPiano.WIDTH/5) - 80, 1, 1);
			m_rendR.transform.localPosition = new Vector3(_noteAsset.m_width * (CMP_RegionPiano.WIDTH/5) - 40, 0, 0);
		} 
	}
	private CMP_RegionPiano _piano;
	public SpriteRenderer m_rendL;
	public SpriteRenderer m_rendM;
	public SpriteRenderer m_rendR;
	public CNoteMovement _noteMovement;
	
	public CNoteMovement m_noteMovement { get{ return _noteMovement; } }
	
	/// <summary>
	/// Detection stops once the note has missed late or is fading after a missed touch.
	/// </summary>
	public bool m_noteDetection { get{ return !_hit && !_slowMiss && !_fade; } }
	private bool _slowMiss;
	private bool _hit;
	/// <summary>
	/// Stays NO until a grade is reported. destroy uses it to add a miss only when nothing was
	/// reported.
	/// </summary>
	private ENoteHitGrade gradeGot = ENoteHitGrade.NO;
	private bool _fade = false;
	private float _fadeTimer;
	
	#region setup note
	/// <summary>
	/// Setups the note.
	/// </summary>
	/// <param name="piano">Piano.</param>
	/// <param name="asset">Asset.</param>
	public void setup(CMP_RegionPiano piano, CMapNoteAsset asset)
	{
		m_noteAsset = asset;
		this._piano = piano;
		this.m_noteMovement.m_enterSpeed = piano.m_enterSpeed;
		this.m_noteMovement.m_exitSpeed = piano.m_exitSpeed;
	}
	#endregion

	#region pooling system Start
	private void Start()
	{
		// Each pool spawn runs restart, so reused notes start unfaded with no grade.
		m_noteMovement.m_poolObj.m_spawnedEvent += restart;
	}
	private void restart()
	{
		// reset state
		_slowMiss = false;
		_hit = false;
		_fade = false;
		_fadeTimer = 0;
		// reset graphic
		m_rendL.color = Color.white;
		m_rendR.color = Color.white;
		m_rendM.color = Color.white;

		gradeGot = ENoteHitGrade.NO;
	}
	#endregion

	#region update note and process missed note
	/// <summary>
	/// Updates the note.
	/// </summary>
	public void updateNoteTime(double time)
	{
		#region hitting point/
		// Auto mode scores perfect once time reaches the note time, and it returns before the
		// movement update.
		if(CSingleton<CMapPlayer>.Instance.m_mode.PAuto)
		{
			if(time >= m_noteAsset.m_time) 
			{
				gradeGot = ENoteHitGrade.PERFECT;
				_piano.notePerfect(this, m_noteAsset);
				destroy();
				return;
			}
		}
		#endregion

		// fade out ,if it was missed
		if(m_noteAsset.m_time - time < -CMapPlayer.PREFECT_TIME * 0.5f)
		{
			// Past half the perfect window, alpha is 1 minus the movement's m_exitingTime, so 0.4
			// gives alpha 0.6.
			float exitingTime = 1 - m_noteMovement.m_exitingTime;
			m_rendL.color = new Color(1,1,1,exitingTime);
			m_rendM.color = new Color(1,1,1,exitingTime);
			m_rendR.color = new Color(1,1,1,exitingTime);
		}
		
		if(!_slowMiss) // already missed does no more checking
		{
			// Always false here, so noteMiss fires only on the frame MISS_TIME is first passed.
			// The MISS grade then stops destroy from reporting again.
			bool wasMissed = _slowMiss;
			// check if it missed earlier
			if(m_noteAsset.m_time - time < -CMapPlayer.MISS_TIME)
			{
				_slowMiss = true;
			}
			
			// if first time => trigger Miss event
			if(wasMissed != _slowMiss)
			{
				_piano.noteMiss(this, m_noteAsset);
				gradeGot = ENoteHitGrade.MISS;
			}
		}

		// update time
		m_noteMovement.noteSetTime(time);

		// Exiting the screen destroys the note, and an ungraded note is charged a miss there.
		if(m_noteMovement.exited())
		{
			destroy();
		}
	}
	#endregion

	#region process hit of user with note
	/// <summary>
	/// Foundinput the specified touch & grade.
	/// </summary>
	/// <param name="touch">Touch.</param>
	/// <param name="grade">Grade.</param>
	public bool noteHit(Touch touch, ENoteHitGrade grade)
	{
		// NO returns false and leaves the note live. Any other grade returns true.
		if(grade == ENoteHitGrade.NO)
			return false;
		
		switch(grade)
		{
		case ENoteHitGrade.PERFECT:
			_piano.notePerfect(this, m_noteAsset);
			gradeGot = ENoteHitGrade.PERFECT;
			destroy();
			break;
			
		case ENoteHitGrade.GOOD:
			_piano.noteGood(this, m_noteAsset);
			gradeGot = ENoteHitGrade.GOOD;
			destroy();
			break;
			
		case ENoteHitGrade.MISS:
			_piano.noteMiss(this, m_noteAsset);
			gradeGot = ENoteHitGrade.MISS;
			// A missed touch keeps the note until Update fades it out. The MISS grade already
			// recorded stops destroy from adding a second miss.
			_fade = true;
			break;
		}

		return true;
	}
	#endregion
	#region recycle/destroy
	public void destroy()
	{
		// Setting MISS after this fallback report means a second destroy call reports nothing
		// more.
		if(gradeGot == ENoteHitGrade.NO)
		{
			_piano.noteMiss(this, m_noteAsset);
			gradeGot = ENoteHitGrade.MISS;
		}

		m_noteMovement.m_poolObj.returnToPool();
		_piano.removeN(this);
	}
	#endregion

	private void Update()
	{
		if(_fade)
		{
			// The timer rises by 2 per second, so alpha goes from 1 to 0 in half a second. Alpha
			// is not clamped here, and destroy runs once the timer passes 1.
			_fadeTimer += 2*Time.deltaTime;
			float a = 1 - _fadeTimer;
			m_rendL.color = new Color(1,1,1,a);
			m_rendR.color = new Color(1,1,1,a);
			m_rendM.color = new Color(1,1,1,a);
			
			if(_fadeTimer > 1)
			{
				destroy();
			}
		}
	}
}
