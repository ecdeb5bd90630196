/*
 * Fans a set of sprite buttons downward from the origin and fades them in when made visible, then
 * reverses when hidden. A private timer runs between 0 and 0.2 s plus 0.05 s per extra button, and
 * each button starts 0.05 s after the previous one. setVisible activates the buttons and sets the
 * direction. Update moves the timer, animates each button's segments, and snaps every button to
 * its final state once the timer passes either end.
 */
using UnityEngine;

public class CUI_PageBtn : MonoBehaviour {

	public SpriteRenderer[] btns;
	private bool _visible;
	
	// Use this for initialization
	void Start () {
		for (int i = 0;i < btns.Length;i++)
		{
			var _color = btns[i].color;
			_color.a = 0;
			btns[i].color = _color;
			btns[i].transform.localPosition = Vector3.zero;
			btns[i].gameObject.SetActive(false);
		}
	}

	public bool visible
	{
		get { return _visible;}
		set {setVisible(value);}
	}

	bool inside(float ta, float tb)
	{
		_ta = ta;
		_tb = tb;
		
		bool nowInside = (timer >= ta && timer <= tb);
		// Only the current and previous times are tested, so a segment skipped in one long frame
		// is not updated; the end snaps below correct the final state.
		bool lastInside = (timerLast >= ta && timerLast <= tb);
		return nowInside || lastInside ;
	}

	float _ta;
	float _tb;
	float t
	{
		get{return Mathf.Clamp01( (timer-_ta)/(_tb-_ta) );}
	}

	float timerLast = 0;
	float timer = 0;
	float step = -1;

	void Update()
	{
		// Total duration. For example, 3 buttons give 0.2 + 2×0.05 = 0.3 s.
		float time = 0.2f + (btns.Length-1)*0.05f;

		if ( (step == 1 && timer < time) || (step == -1 && timer > 0) )
		{
			timer += step*Time.deltaTime;
			
			for (int i = 0; i < btns.Length; i++)
			{
				if ( inside(i*0.05f, 0.2f + i*0.05f) )
				{
					// Button i slides to y -75-140(i+1), so button 0 ends at -215 and button 1 at
					// -355, with z growing 10 per button.
					btns[i].transform.localPosition = Vector3.Lerp(Vector3.zero,new Vector3(0, -75f-140f*(i+1), 10f*(i+1)), CMath.smLerp(t));
				}
				if( inside(0.1f + i*0.05f, 0.2f + i*0.05f) )
				{
					var transparent = btns[i].color;
					transparent.a = 0;
					var opaque = btns[i].color;
					opaque.a = 1;
					btns[i].color = Color.Lerp(transparent ,opaque, t);
				}
			}
			
			// The timer is not clamped, so it ends slightly below 0. That stops the loop, and
			// every button is reset to the origin, transparent and inactive.
			if (step == -1 && timer < 0)
			{
				for (int i = 0;i < btns.Length;i++)
				{
					var _color = btns[i].color;
					_color.a = 0;
					btns[i].color = _color;
					btns[i].transform.localPosition = Vector3.zero;
					btns[i].gameObject.SetActive(false);
				}
			}
			// Past the end, every button is snapped fully opaque at its final position, which
			// covers any segment a large frame skipped.
			if (step == 1 && timer > time)
			{
				for (int i = 0; i < btns.Length; i++)
				{
					var _color = btns[i].color;
					_color.a = 1;
					btns[i].color = _color;
					btns[i].transform.localPosition = new Vector3(0, -75f-140f*(i+1), 10f*(i+1));
				}
			}
			
			timerLast = timer;
		}
	}
	
	public void setVisible(bool vis)
	{
		_visible = vis;
		
		if (_visible)
		{
			step = 1;
			
			// Buttons are activated and made transparent before Update starts moving them, so each
			// fades in from zero.
			for (int i = 0; i < btns.Length; i++)
			{
				btns[i].gameObject.SetActive(true);
				var _color = btns[i].color;
				_color.a = 0;
				btns[i].color = _color;
			}
		}
		else
		{
			step = -1;
		}
	}
}
