/*
 * Scrolls a song cover vertically with finger drags and flick inertia, stepping the scene
 * manager's current song each time the cover passes half a slot (590 of a 1180-unit step). The
 * mouse handlers, also called from the cover icons, move the cover directly while pressed and turn
 * the last three drag samples into a release speed. Update then applies friction, clamping, a
 * spring back to centre and an optional GoTo animation. Once the cover settles after a change, a
 * coroutine loads the song asset, hides the list and plays the preview. Nothing runs until the
 * manager's m_setupEnd is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CFP_SongMove_Float : MonoBehaviour {
    public CFP_Avator avator;
	public Camera m_cam;
	public CFP_SongList _list;

	//Gesture
	Vector2 _lastMousePos;


	/// <summary>
	/// Holds the last three per-frame drag velocities; OnMouseUp averages them into the release
	/// speed.
	/// </summary>
	List<Vector2> _speedBuffer = new List<Vector2>();
	public float _fingerMoveSpeed = 1f;
	public float _fingerSpeed = 1f;
	public float _speedDrag = 5000f;
	public float _slowSpeed = 1000f;
	public float _maxSpeed = 5000f;
	public float _slowingConstantDef = 10f;
	float _lastDragTime;
	
	//Animation
	Vector3 _speed;
	/// <summary>
	/// Spring rate that pulls the cover back to zero once it is slow; raised to at least 5 before
	/// use.
	/// </summary>
	float _slowingConstant;
	/// <summary>
	/// True while the finger is down, so Update leaves the cover position to the mouse handlers.
	/// </summary>
	bool _noPhysics;
	/// <summary>
	/// Set when a slot boundary is crossed; cleared once the cover settles, which triggers
	/// OnSongChoosed.
	/// </summary>
	bool _songChanged;

	CFreePlaySceneMgr _mgr;

	void Start()
	{
		_mgr = CSingleton<CFreePlaySceneMgr>.Instance;
	}

    [SerializeField]
    Transform m_cover;

	[SerializeField]
	AudioSource m_preview;

	public bool m_songListDisappearWhenStationary = true;
	
	bool goToIndexAnim = false;
	int goToIndex = 0;

    public GameObject tutorial;

	void Update () {
		if (!_mgr.m_setupEnd)
			return;

		if (goToIndexAnim)
		{
			// Speed grows with the square root of the remaining index distance plus 300, signed
			// toward the target; e.g. 4 songs above gives 10000*2+300 = 20300. The speed clamp
			// below is skipped during this animation.
			_speed = new Vector3(0, Mathf.Sign(goToIndex - _mgr.m_songCounter) * 10000f * Mathf.Sqrt(Mathf.Abs(goToIndex - _mgr.m_songCounter)) 
			         + Mathf.Sign(goToIndex - _mgr.m_songCounter) * 300f, 0);

			if (_mgr.m_songCounter == goToIndex)
				goToIndexAnim = false;
		}

        // At the list ends a push past centre is cancelled: the cover returns to zero, setSong is
        // called and the speed stops.
        if (m_cover.localPosition.y > 0 && _mgr.m_songCounter >= _mgr.m_songs.Count-1)
        {
            m_cover.localPosition = Vector3.zero;
            _mgr.setSong(_mgr.m_songCounter + 1);
            _speed.y = 0;
        }
        else if (m_cover.localPosition.y < 0 && _mgr.m_songCounter <= 0)
        {
            m_cover.localPosition = Vector3.zero;
            _mgr.setSong(_mgr.m_songCounter - 1);
            _speed.y = 0;
        }

		// Past half a slot the cover shifts back by one full slot so the next song sits in the
		// same place; the preview stops, and while songs remain the list is shown and the tutorial
		// hidden.
		if (m_cover.localPosition.y > 590f)
		{
			m_cover.localPosition -= new Vector3(0,1180,0);
			_mgr.setSong(_mgr.m_songCounter + 1);

			_songChanged = true;
			if(_mgr.m_songCounter > _mgr.m_songs.Count-1)
				_speed.y = 0;
			else{
				StopCoroutine("_listInvisible");
				_list.setVisible(true, false, false);
                tutorial.SetActive(false);
                avator.setGUIVisible(false, true, 5f);
			}

			m_preview.Stop();
		}
		else if (m_cover.localPosition.y < -590f)
		{
            m_cover.localPosition += new Vector3(0, 1180, 0);
            _mgr.setSong(_mgr.m_songCounter - 1);

            _songChanged = true;
            if (_mgr.m_songCounter < 0)
                _speed.y = 0;
            else
            {
                StopCoroutine("_listInvisible");
                _list.setVisible(true, false, false);
                tutorial.SetActive(false);
                avator.setGUIVisible(false, true, 5f);
            }

			m_preview.Stop();
		}


		if (!_noPhysics)
		{
			if(!goToIndexAnim)
				_speed.y = Mathf.Clamp(_speed.y, -_maxSpeed, _maxSpeed);

			// Slow enough and either heading back toward centre or nearly still: the cover springs
			// to zero instead of coasting.
			if (_speed.magnitude < _slowSpeed && 
				(Mathf.Sign(m_cover.localPosition.y) != Mathf.Sign(_speed.y) || Mathf.Abs(_speed.y) < 10f))
			{
				_slowingConstant = Mathf.Max(_slowingConstant, 5f);
				// Each frame removes the share slowingConstant*deltaTime of the remaining offset,
				// clamped to 1 so it cannot overshoot; e.g. 5 at 60 fps removes about 8%.
				Vector3 d = -m_cover.localPosition * Mathf.Clamp01(_slowingConstant * Time.deltaTime);
				m_cover.localPosition += d;
				
				// Settled within 0.5 units after a song change: snap to exactly zero and start the
				// load-and-preview coroutine.
				if (_songChanged && d.magnitude < 0.5f){
					_songChanged = false;
					m_cover.localPosition = Vector3.zero;
					OnSongChoosed();
				}
			}
			else
			{
				float last_norm = _speed.magnitude;
				// Linear friction toward zero; if the step overshoots so far that the magnitude
				// grows, the speed is zeroed instead.
				_speed.y -= Mathf.Sign(_speed.y) * Time.deltaTime * _speedDrag;
				
				if (_speed.magnitude > last_norm)
					_speed = Vector3.zero;
				m_cover.localPosition += _speed * Time.deltaTime;
				
				
				if (_speed.magnitude <= _slowSpeed){
					// Matches the spring rate to the current speed and offset so the handoff to
					// the spring branch stays smooth; e.g. speed 800 at offset 200 gives 8.
					_slowingConstant = 2f * Mathf.Abs(_speed.y / m_cover.localPosition.y);
				}
			}
		}

		// The offset is passed to the list scaled by 1080 alongside the current index.
		_list.setSongNumber(_mgr.m_songCounter, m_cover.localPosition.y / 1080f);
	}

	void OnSongChoosed()
	{
		// Restarting by name cancels a pending run, so only the latest settled song loads and
		// plays.
		StopCoroutine("_listInvisible");
		StartCoroutine("_listInvisible");
	}

	IEnumerator _listInvisible()
	{
		_mgr.loadSongAsset();
		yield return new WaitForSeconds(0.5f);

		if(m_songListDisappearWhenStationary)
			_list.setVisible(false, true, false);

		yield return new WaitForSeconds(0.2f);
		m_preview.Stop();
		// Polls every 0.3 s until the manager's m_currentAudio is set.
		while(_mgr.m_currentAudio == null){
			yield return new WaitForSeconds(0.3f);
		}
		m_preview.clip = _mgr.m_currentAudio;
		m_preview.Play();
	}



	/*************** Mouse Event *****************/
    public void OnMouseDown()
	{
		if (!_mgr.m_setupEnd)
			return;

		//Animation
		_lastMousePos = m_cam.ScreenToWorldPoint(Input.mousePosition);
		// A press stops any coasting and GoTo animation and clears the velocity samples.
		_speed = Vector3.zero;
		_speedBuffer.Clear();
		_lastDragTime = Time.time;
		_noPhysics = true;

		goToIndexAnim = false;
	}




    public void OnMouseDrag()
	{
		if (!_mgr.m_setupEnd)
			return;

		//Animation
		Vector2 mpos = m_cam.ScreenToWorldPoint(Input.mousePosition);
		Vector3 delta = mpos - _lastMousePos;
		// Only vertical movement counts.
		delta.x = 0;
        m_cover.localPosition += _fingerMoveSpeed * delta;
		
		_lastMousePos = m_cam.ScreenToWorldPoint(Input.mousePosition);
		
		//Speed Buffer
		Vector2 instantSpeed = delta / (Time.time - _lastDragTime) ;
		_speedBuffer.Add( instantSpeed );
		while(_speedBuffer.Count>3)
			_speedBuffer.RemoveAt(0);
		
		_lastDragTime = Time.time;

		goToIndexAnim = false;

    }

    public void OnMouseUp()
	{
		if (!_mgr.m_setupEnd)
			return;

		//Animation
		Vector2 mpos = m_cam.ScreenToWorldPoint(Input.mousePosition);
		Vector3 delta = mpos - _lastMousePos;
		delta.x = 0;
        m_cover.localPosition += _fingerMoveSpeed * delta;
		
		_lastMousePos = m_cam.ScreenToWorldPoint(Input.mousePosition);
		
		//Speed Buffer
		Vector2 instantSpeed = delta / (Time.time - _lastDragTime) ;
		_speedBuffer.Add( instantSpeed );
		while(_speedBuffer.Count>3)
			_speedBuffer.RemoveAt(0);
		
		_lastDragTime = Time.time;


		// Repeats the drag step for the final movement, then turns the samples into the coasting
		// speed.
		float inputSpeed = 0;
		foreach(Vector2 inst in _speedBuffer)
			inputSpeed += inst.y;
		
		// Release speed is the average of up to three samples times _fingerSpeed; e.g. samples
		// 900, 1200 and 1500 give 1200.
		_speed.y = _fingerSpeed * inputSpeed / _speedBuffer.Count;
		
		// A flick under the cap uses the default spring rate; a faster one keeps the previous
		// value until Update recalculates it.
		if (_speed.magnitude < _maxSpeed)
			_slowingConstant = _slowingConstantDef;
		
		_noPhysics = false;

		
		m_songListDisappearWhenStationary = true;

		goToIndexAnim = false;

    }

    /// <summary>
    /// Starts an animated scroll to the given index; any touch cancels it.
    /// </summary>
    public void GoTo(int index)
    {
        goToIndex = index;
        goToIndexAnim = true;
    }



}
