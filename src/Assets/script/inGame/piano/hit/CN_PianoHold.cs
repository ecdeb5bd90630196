/*
 * Runs a pooled hold note made of two CNoteMovement objects: a front for the press and a back for
 * the release, joined by a bar of frame sprites and a tiled pattern. setup sets the layout. Each
 * frame, updateNoteTime moves the parts and grades the hold. noteHit starts the hold on a touch in
 * its began phase, and holding or later noteHit calls keep it alive by clearing _unholdingCount.
 * Front and back are graded and reported to CMP_RegionPiano separately, through the asset and its
 * sub-note. A miss sets _fadeOut, which Update turns into a half-second fade ending in destroy.
 */
using UnityEngine;

public class CN_PianoHold : MonoBehaviour, INote // hold note class
{
	private CMapNoteAsset _noteAsset;
	/// <summary>
	/// The back movement follows the asset's sub-note, so the asset must carry one. Both movements
	/// point back at this note.
	/// </summary>
	public CMapNoteAsset m_noteAsset { 
		get{ return _noteAsset; } 
		set{ 
			_noteAsset = value; 
			_noteMovementFront.m_note		= this; 
			_noteMovementBack.m_note		= this; 
			_noteMovementFront.m_noteAsset	= _noteAsset; 
			_noteMovementBack.m_noteAsset	= _noteAsset.m_subNote;
		} 
	}
	private CMP_RegionPiano _piano;
	public SpriteRenderer _frame1;
	public SpriteRenderer _frame2;
	public SpriteRenderer _frame3;
	public SpriteRenderer _frame4;
	public SpriteRenderer _frame6;
	public SpriteRenderer _frame7;
	public SpriteRenderer _frame8;
	public SpriteRenderer _frame9;
	public Transform _frameCenter;
	public Transform _pattern;

	#region note bar movement/position setting
	public MeshRenderer _patternRend;
	/// <summary>
	/// The front movement serves as this note's movement, so its pool object is the one spawned,
	/// restarted and returned.
	/// </summary>
	public CNoteMovement m_noteMovement { get{ return _noteMovementFront; } }
	public CNoteMovement _noteMovementFront; // start note
	public CNoteMovement _noteMovementBack;  // end note

	// note holding particle effect
	public ParticleSystem particleEffect;
	// note detecting disable
	public bool m_noteDetection { get{ return !_slowMiss && !_fadeOut; } }
	#endregion

	#region note state (for fading & diable)
	/// <summary>
	/// _slowMiss is set when the press window passes with no hit. _hit is set once the front is
	/// graded perfect or good, and after that the front is never moved again.
	/// </summary>
	private bool _slowMiss;
	private bool _hit;
	#endregion

	/// <summary>
	/// Counts frames since the last holding or noteHit call while held. updateNoteTime adds one per
	/// frame, so a value above 1 means two frames passed with no hold signal.
	/// </summary>
	private int _unholdingCount = 0;
	private ENoteHitGrade gradeGotFront = ENoteHitGrade.NO;
	private ENoteHitGrade gradeGotBack = ENoteHitGrade.NO;
	private bool _fadeOut = false;
	/// <summary>
	/// Drives the fade in Update and rises by 2 per second.
	/// </summary>
	private float _timer;

	#region setup note Feather
	/// <summary>
	/// Setups the note.
	/// </summary>
	/// <param name="piano">Piano.</param>
	/// <param name="asset">Asset.</param>
	public void setup(CMP_RegionPiano piano, CMapNoteAsset asset)
	{
		// setup note assert
		m_noteAsset = asset;

		// hold note is made of 2 notes
		// reference piano
		this._piano = piano;

		// setup note
		this._noteMovementBack.m_startLoc.x	= this._noteMovementBack.m_noteAsset.m_position * CMP_RegionPiano.WIDTH/5 - CMP_RegionPiano.WIDTH/2;
		// The back's x comes from the sub-note's lane, so the end of a hold can sit in a different
		// lane from its start. Lane p maps to -WIDTH/2 + p*WIDTH/5.
		this._noteMovementBack.m_exitLoc.x	= this._noteMovementBack.m_noteAsset.m_position * CMP_RegionPiano.WIDTH/5 - CMP_RegionPiano.WIDTH/2;
		this._noteMovementBack.m_endLoc.x	= this._noteMovementBack.m_noteAsset.m_position * CMP_RegionPiano.WIDTH/5 - CMP_RegionPiano.WIDTH/2;

		// layout position
		_frame8.transform.localScale = new Vector3(_noteAsset.m_width * CMP_RegionPiano.WIDTH/5 - 74, 1, 1);
		// Frame 8 above is stretched to the full width less 74 units, and frame 9 sits 37 units in
		// from the right edge, so the two caps take 37 units each.
		_frame9.transform.localPosition = new Vector3(_noteAsset.m_width * CMP_RegionPiano.WIDTH/5 - 37, 0, 0);

		// setup movement
		this._noteMovementFront.m_startLoc.x	= this._noteMovementFront.m_noteAsset.m_position * CMP_RegionPiano.WIDTH/5 - CMP_RegionPiano.WIDTH/2;
		this._noteMovementFront.m_exitLoc.x		= this._noteMovementFront.m_noteAsset.m_position * CMP_RegionPiano.WIDTH/5 - CMP_RegionPiano.WIDTH/2;
		this._noteMovementFront.m_endLoc.x		= this._noteMovementFront.m_noteAsset.m_position * CMP_RegionPiano.WIDTH/5 - CMP_RegionPiano.WIDTH/2;

		// Frames 2 and 3 repeat the frame 8 and 9 layout for the other row, and frame 6 takes the
		// same right-edge offset.
		_frame2.transform.localScale = new Vector3(_noteAsset.m_width * CMP_RegionPiano.WIDTH/5 - 74, 1, 1);
		_frame3.transform.localPosition = new Vector3(_noteAsset.m_width * CMP_RegionPiano.WIDTH/5 - 37, 0, 0);

		_frame6.transform.localPosition = new Vector3(_noteAsset.m_width * CMP_RegionPiano.WIDTH/5 - 37, 0, 0);

		// Both halves start at their start locations so the setLine call below measures the first
		// bar from them.
		this._noteMovementFront.transform.localPosition = this._noteMovementFront.m_startLoc;
		this._noteMovementBack.transform.localPosition	= this._noteMovementBack.m_startLoc;

		// The pattern's y scale is left at 0 here, and setLine sets it to the bar height.
		_pattern.localScale = new Vector3(_noteAsset.m_width * CMP_RegionPiano.WIDTH /5 - 37, 0, 1);
		setLine();

		// copy enter time & exit time
		this._noteMovementFront.m_enterSpeed = piano.m_enterSpeed;
		this._noteMovementFront.m_exitSpeed = piano.m_exitSpeed;
		this._noteMovementBack.m_enterSpeed = piano.m_enterSpeed;
		this._noteMovementBack.m_exitSpeed = piano.m_exitSpeed;

		// The particle effect is centred on the note (half width, less 37 units) at z -150. Its
		// emission scales with width, so width 2 gives 30*2 = 60.
		particleEffect.transform.localPosition = new Vector3((_noteAsset.m_width * CMP_RegionPiano.WIDTH) / 10 - 37, 0.0f, -150.0f);
		particleEffect.transform.localScale = new Vector3(_noteAsset.m_width, 1.0f, 1.0f);

		particleEffect.emissionRate = 30 * _noteAsset.m_width;
	}
	#endregion

	#region note pooling restart
	private void Start()
	{
		m_noteMovement.m_poolObj.m_spawnedEvent += restart;
	}
	/// <summary>
	/// Runs on each pool spawn: it hides the particle, resets the transform, clears every flag,
	/// counter and grade, and sets the pattern back to its grey 0.5 tint.
	/// </summary>
	private void restart()
	{
		// hide particle
		particleEffect.gameObject.SetActive(false);
		// reset position
		this.transform.localPosition = Vector3.zero;
		this.transform.localScale = Vector3.one;

		// reset state
		_slowMiss = false;
		_hit = false;
		_unholdingCount = 0;
		_fadeOut = false;
		_timer = 0;
		// reset graphic
		_frame1.color = Color.white;
		_frame2.color = Color.white;
		_frame3.color = Color.white;
		_frame4.color = Color.white;
		_frame6.color = Color.white;
		_frame7.color = Color.white;
		_frame8.color = Color.white;
		_frame9.color = Color.white;
		_patternRend.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));

		gradeGotFront = ENoteHitGrade.NO;
		gradeGotBack = ENoteHitGrade.NO;
	}
	#endregion

	#region update note bar movement position
	/// <summary>
	/// Sets the line updating position of both note
	/// </summary>
	private void setLine()
	{
		// Height is the vertical gap from front to back. Before the press it is held at 68 or more
		// by pushing the back up, so a gap of 40 moves the back to front.y + 68. After the press
		// there is no floor, and the bar can shrink as the back nears the front.
		float height = _noteMovementBack.transform.localPosition.y - _noteMovementFront.transform.localPosition.y;
		if(!_hit && height < 68) // note range visible check
		{
			Vector3 vec = _noteMovementBack.transform.localPosition;
			vec.y = _noteMovementFront.transform.localPosition.y + 68;
			_noteMovementBack.transform.localPosition = vec;
			height = 68;
		}

		// The centre frame gets the height less 67.9 units, clamped at 0, so height 68 gives 0.1
		// and height 200 gives 132.1.
		_frameCenter.localScale = new Vector3(1, Mathf.Max(height - 28 - 39.9f,0), 1);
		Vector3 vec2 = _pattern.localScale;
		vec2.y = height;
		_pattern.localScale = vec2;
		// The texture tiles every 180 units. A 360-tall bar gets scale 2 and offset -2, so the UV
		// range always ends at 0 and the tiles stay fixed at that end as the bar changes length.
		_patternRend.material.mainTextureScale = new Vector2(1, height/180);
		_patternRend.material.mainTextureOffset = new Vector2(0,-height/180);
	}
	#endregion
	#region update note time
	/// <summary>
	/// Updates the note time progres
	/// </summary>
	/// <param name="time">Time.</param>
	public void updateNoteTime(double time)
	{
		// This single-precision copy is used only with Mathf.Abs in the release grading. The other
		// checks keep the double.
		float dTime = (float)time; // time with double distorts things

		#region auto play mode
		// if we are on auto we hit them all
		if(CSingleton<CMapPlayer>.Instance.m_mode.PAuto) 
		{
			// Auto mode grades the front perfect on reaching its time and stops moving it. It then
			// holds until the end time, where it grades the back perfect and destroys.
			if(!_hit) // we hit them? if not
			{
				if(time >= _noteMovementFront.m_noteAsset.m_time) // is it the time?
				{
					// hit the start
					gradeGotFront = ENoteHitGrade.PERFECT;

					_piano.notePerfect(this, m_noteAsset);
					_noteMovementFront.noteSetTime(_noteMovementFront.m_noteAsset.m_time);

					_hit = true;
					// update state
					if (CGlobalMgr.SaveMgr.saveData.Setting.EnableEffect)
						particleEffect.gameObject.SetActive(true);
				}
			}
			else
			{
				// Clearing the counter every frame acts as a constant hold, so the release checks
				// below do not fire in auto mode.
				_unholdingCount = 0;
				if(time >= _noteMovementBack.m_noteAsset.m_time) // is it the time?
				{
					// hit the end
					gradeGotBack = ENoteHitGrade.PERFECT;
					
					_piano.notePerfect(this, m_noteAsset.m_subNote); 
					
					destroy();
					return;
				}
			}
		}
		#endregion

		#region update graphic color
		// fade out ,if it was missed
		if(_fadeOut && m_noteAsset.m_time - time < -CMapPlayer.PREFECT_TIME * 0.5f)
		{
			// change transparency
			float exitingTime = 1 - m_noteMovement.m_exitingTime;
			// While a missed hold fades, alpha here is 1 minus the front movement's m_exitingTime.
			// Update also writes these colours from _timer.
			_frame1.color = new Color(1,1,1,exitingTime);
			_frame2.color = new Color(1,1,1,exitingTime);
			_frame3.color = new Color(1,1,1,exitingTime);
			_frame4.color = new Color(1,1,1,exitingTime);
			_frame6.color = new Color(1,1,1,exitingTime);
			_frame7.color = new Color(1,1,1,exitingTime);
			_frame8.color = new Color(1,1,1,exitingTime);
			_frame9.color = new Color(1,1,1,exitingTime);
			_patternRend.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, exitingTime/2));
		}
		#endregion

		// not hit front note
		if(!_hit)
		{
			// update position
			_noteMovementFront.noteSetTime(time);
			// Before the press, both halves scroll with song time and the bar is measured again.
			_noteMovementBack.noteSetTime(time);
			setLine();

			// already missed does no more checking
			if(!_slowMiss)
			{
				// wasMissed is always false here, so this runs only on the frame the front passes
				// MISS_TIME. A missed press costs two misses, one for the sub-note and one for the
				// asset, and each is skipped if that half is already MISS.
				bool wasMissed = _slowMiss;
				// check if it missed earlier
				if(m_noteAsset.m_time - time < -CMapPlayer.MISS_TIME)
				{
					_slowMiss = true;
				}

				// if first time => trigger Miss event
				if(wasMissed != _slowMiss)
				{
					if(gradeGotBack != ENoteHitGrade.MISS) 
					{
						gradeGotBack = ENoteHitGrade.MISS;
						_piano.noteMiss(this, m_noteAsset.m_subNote); 
					}
					if(gradeGotFront != ENoteHitGrade.MISS) 
					{
						gradeGotFront = ENoteHitGrade.MISS;
						_piano.noteMiss(this, m_noteAsset); 
					}

					// Fading turns off m_noteDetection and lets Update destroy the note after half
					// a second.
					_fadeOut = true;
				}
			}
		}
		else
		{
			// update postion
			_noteMovementBack.noteSetTime(time);
			// While held, only the back moves and the front stays where its hit left it, so the
			// bar shortens toward it. The pattern takes a greener tint.
			setLine();
			_patternRend.material.SetColor("_TintColor", new Color(0.5f, 0.8f, 0.5f, 0.5f));

			#region reached end note
			// The hold ends as perfect once time is within PREFECT_TIME before the end time or
			// past it. With a 0.1 window and the end at 10.0, any time after 9.9 finishes it.
			if(time - _noteMovementBack.m_noteAsset.m_time > -CMapPlayer.PREFECT_TIME)
			{
				gradeGotBack = ENoteHitGrade.PERFECT;

				_piano.notePerfect(this, m_noteAsset.m_subNote);
				destroy();
				return;
			}
			else 
			#endregion
			#region holding grade check
			if(_unholdingCount > 1) // if released
			{
				// After two frames without a hold signal, a release close enough to the end is
				// graded by its distance from the end time instead of failing.
				if(Mathf.Abs(_noteMovementBack.m_noteAsset.m_time - dTime) < CMapPlayer.PREFECT_TIME)
				{
					_piano.notePerfect(this, m_noteAsset.m_subNote); 
					gradeGotBack = ENoteHitGrade.PERFECT;
					destroy();
					return;
				}

				if(Mathf.Abs(_noteMovementBack.m_noteAsset.m_time - dTime) < CMapPlayer.GOOD_TIME)
				{
					_piano.noteGood(this, m_noteAsset.m_subNote); 
					gradeGotBack = ENoteHitGrade.GOOD;
					destroy();
					return;
				}
			}
			#endregion

			#region unholding different grades with time check
			// The break allowance is the number of frames in a fifth of a second, 1/deltaTime/5,
			// so deltaTime 0.02 gives 10 frames. Beyond it, and more than GOOD_TIME from the end,
			// only the back is marked missed and the front keeps its grade. The return skips the
			// exit check while Update fades the note.
			if(_unholdingCount > 1.0d/Time.deltaTime/5 && (Mathf.Abs(_noteMovementBack.m_noteAsset.m_time - dTime) > CMapPlayer.GOOD_TIME))
			{
				if(gradeGotBack != ENoteHitGrade.MISS) 
				{
					gradeGotBack = ENoteHitGrade.MISS;
					_piano.noteMiss(this, m_noteAsset.m_subNote); 
				}

				_fadeOut = true;
				return;
			}
			else
			{
				// Grows by one each held frame. holding and noteHit reset it, so it only climbs
				// when those calls stop.
				_unholdingCount += 1;
			}
			#endregion
		}

		// exited? => destroy
		if(this._noteMovementBack.exited())
		{
			// The back leaving the screen ends the hold, because the front may already have
			// stopped moving.
			destroy();
			return;
		}
	}
	#endregion;

	#region process hit of user with note
	/// <summary>
	/// Noteds the hit.
	/// </summary>
	/// <returns><c>true</c>, if hit was noted, <c>false</c> otherwise.</returns>
	/// <param name="touch">Touch.</param>
	/// <param name="grade">Grade.</param>
	public bool noteHit(Touch touch, ENoteHitGrade grade)
	{
		// Before the press, only a touch in its began phase can grade the front. Other phases fall
		// through to false.
		if(!_hit) // all grades accepted when just pressing
		{
			if(grade == ENoteHitGrade.NO)
				return false;
			
			if(touch.phase == TouchPhase.Began)
			{
				if(grade == ENoteHitGrade.PERFECT)
				{
					// Perfect and good start the hold. The front is set to its own note time and
					// not updated again, and the particle shows only when effects are on in the
					// saved settings.
					_hit = true;
					// show particle
					if (CGlobalMgr.SaveMgr.saveData.Setting.EnableEffect)
						particleEffect.gameObject.SetActive(true);

					_noteMovementFront.noteSetTime(_noteMovementFront.m_noteAsset.m_time); 
					gradeGotFront = ENoteHitGrade.PERFECT;
					_piano.notePerfect(this, m_noteAsset);
					return true;
				}
				else if(grade == ENoteHitGrade.GOOD)
				{
					_hit = true;
					// show particle
					if (CGlobalMgr.SaveMgr.saveData.Setting.EnableEffect)
						particleEffect.gameObject.SetActive(true);

					_noteMovementFront.noteSetTime(_noteMovementFront.m_noteAsset.m_time);
					gradeGotFront = ENoteHitGrade.GOOD;
					_piano.noteGood(this, m_noteAsset);
					return true;
				}
				else if(grade == ENoteHitGrade.MISS)
				{
					// A mistimed press marks only the front as missed and fades the whole hold.
					// The back stays ungraded until destroy.
					_piano.noteMiss(this, m_noteAsset);
					gradeGotFront = ENoteHitGrade.MISS;
					
					// fade out
					_fadeOut = true;
					return true;
				}
			}
		}
		else // already pressing 
		{
			// While held, any touch routed here counts as a hold signal, the same as holding, but
			// still returns false.
			_unholdingCount = 0; // later update from holding function
		}

		return false;
	}
	#endregion

	#region processing after hit of user with note
	/// <summary>
	/// Keeps the hold going
	/// </summary>
	public void holding()
	{
		// Keeps the hold alive. Without this or noteHit, updateNoteTime breaks a hold still far
		// from its end after a fifth of a second.
		_unholdingCount = 0;
	}
	#endregion
	#region desrtoying n returning to pool
	public void destroy()
	{
		// If either half is still ungraded, each half not already MISS is reported as a miss
		// through its own asset. Then the particle is switched off, removeH unregisters the note,
		// and the front's pool object returns it to the pool.
		if(gradeGotBack == ENoteHitGrade.NO || gradeGotFront == ENoteHitGrade.NO)
		{
			if(gradeGotBack != ENoteHitGrade.MISS) 
			{
				gradeGotBack = ENoteHitGrade.MISS;
				_piano.noteMiss(this, m_noteAsset.m_subNote); 
			}
			if(gradeGotFront != ENoteHitGrade.MISS) 
			{
				gradeGotFront = ENoteHitGrade.MISS;
				_piano.noteMiss(this, m_noteAsset);
			}
		}
		
		
		// turn off effect
		particleEffect.gameObject.SetActive(false);

		_piano.removeH(this);

		m_noteMovement.m_poolObj.returnToPool();
	}
	#endregion

	// update transparency
	private void Update()
	{
		if(_fadeOut)
		{
			// The timer rises by 2 per second, so alpha falls from 1 to 0 in half a second. The
			// pattern tint uses half that alpha, and destroy runs once _timer reaches 1.
			_timer += 2*Time.deltaTime;
			
			float a = 1 - _timer;
			a = Mathf.Clamp( a, 0, 1 );
			_frame1.color = new Color(1,1,1,a);
			_frame2.color = new Color(1,1,1,a);
			_frame3.color = new Color(1,1,1,a);
			_frame4.color = new Color(1,1,1,a);
			_frame6.color = new Color(1,1,1,a);
			_frame7.color = new Color(1,1,1,a);
			_frame8.color = new Color(1,1,1,a);
			_frame9.color = new Color(1,1,1,a);
			_patternRend.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, a/2));
			
			if(_timer >= 1)
			{
				destroy();
			}
		}
	}
}
