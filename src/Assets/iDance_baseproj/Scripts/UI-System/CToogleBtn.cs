/*
 * Animates a two-state switch: a knob sprite slides from x=-173 to x=173 while a material float
 * follows the same 0..1 parameter. A tap flips the state and fires onToogleEvent; Update then
 * eases _time toward 0 or _speed along _dir.
 */
using UnityEngine;

public class CToogleBtn : MonoBehaviour {

	[SerializeField]
	private SpriteRenderer _button;
	[SerializeField]
	private Sprite _buttonUp;
	[SerializeField]
	private Sprite _buttonDown;
	[SerializeField]
	private MeshRenderer _renderer;
	
	private float _animParam;
	public float animParam
	{
		get { return _animParam;}
		set { 
			_animParam = Mathf.Clamp01(value);
			_renderer.material.SetFloat("_Faction",_animParam);
			_button.transform.localPosition = Vector3.Lerp(new Vector3(-173f,0f,-2f),new Vector3(173f,0f,-2f),_animParam);
		}
	}

	private float _time = 1f;
	private float _speed = 0.4f;
	private bool _toogle;
	private float _dir;

	void Awake()
	{
		setToogle(_toogle, false);
	}

	void Update()
	{
		// Advances only while _time is still short of its end in the current direction; the last
		// step may overshoot, which smLerp clamps.
		if ( (_dir >0 && _time < _speed) || (_dir < 0 && _time > 0) )
		{
			_time += _dir*Time.deltaTime;
		
			float t = _time/_speed;
			animParam = CMath.smLerp(t);
		}
	}

	public delegate void OnToogle(bool toogle);

	public OnToogle onToogleEvent;

	public void setToogle(bool toogle, bool anim)
	{
		if (toogle)
		{
			_toogle = true;
			_dir = 1f;
			
			if (anim)
			{
				
			}
			else
			{
				animParam = 1f;
				// Keeping _time matched to animParam makes a later animated toggle start from the
				// shown position.
				_time = _speed;
			}
		}
		else
		{
			_toogle = false;
			_dir = -1f;
			
			if (anim)
			{
				
			}
			else
			{
				animParam = 0f;
				_time = 0f;
			}
		}	
	}

	bool exit = false;


	public void OnMouseDown()
	{
		exit = false;
		_button.sprite = _buttonDown;
	}

	public void OnMouseUp()
	{
		_button.sprite = _buttonUp;
	}

	public void OnMouseExit()
	{
		exit = true;
		_button.sprite = _buttonUp;
	}

	public void OnMouseUpAsButton()
	{
		if (!exit)
		{
			setToogle(!_toogle, true);

			// Call
			if (onToogleEvent != null)
			{
				onToogleEvent(_toogle);
			}
		}
	}
}
