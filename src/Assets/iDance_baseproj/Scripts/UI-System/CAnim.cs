/*
 * Base class for timeline animations in which timer moves between 0 and length at animateSpeed per
 * second. Inside Animate, a subclass calls inside(a,b) to pick a segment and then reads t, sm_t or
 * qu_t as the progress through that segment. over and under detect the timer crossing a point in
 * the current direction. AnimUpdate stores _timerLast after Animate, so each check compares the
 * previous time with the new one.
 */
using UnityEngine;

public abstract class CAnim : MonoBehaviour {

	public float length;
	public float timer;

	private float _ta;
	private float _tb;

	private float _timerLast = -1;
	public float animateSpeed = -1;

	abstract public void Animate();

	/// <summary>
	/// Progress through the segment most recently passed to inside, clamped to 0..1. For example,
	/// inside(0.2,0.3) with timer 0.25 gives 0.5.
	/// </summary>
	protected float t{
		get{
			return Mathf.Clamp01((timer - _ta)/(_tb - _ta));
		}
	}

	protected float sm_t{
		get{
			return CMath.smLerp(t);
		}
	}

	protected float qu_t{
		get{
			// Quadratic ease-out: t 0.5 gives 0.75.
			return 1 - (1-t)*(1-t);
		}
	}

	protected bool inside(float a, float b)
	{
		_ta = a;
		_tb = b;
		
		bool nowInside = (timer >= a && timer <= b);
		
		bool lastInside = (_timerLast >= a && _timerLast <= b);
		// Catches a frame that jumps over the whole segment, so the segment still gets its end
		// value, because t clamps to 1 or 0.
		bool passedForward = (_timerLast < a && timer > b);
		bool passedBackward = (_timerLast > b && timer < a);
		
		return nowInside || lastInside || passedForward || passedBackward;
	}

	protected bool over(float a)
	{
		return animateSpeed > 0 && _timerLast < a && timer >= a;
	}

	protected bool under(float a)
	{
		return animateSpeed < 0 && _timerLast > a && timer <= a;
	}

	public void AnimUpdate()
	{
		if (animateSpeed == 0)
			return ;
		
		// Runs while the timer still has room to move in the current direction. The last term also
		// runs a frame when timer was changed from outside since the previous update.
		if ( (animateSpeed > 0 && timer < length) || (animateSpeed < 0 && timer > 0) || (timer != _timerLast && inside(0,length)) )
		{
			
			
			timer += animateSpeed*Time.deltaTime;
			timer = Mathf.Clamp(timer,0,length);
			Animate();
			_timerLast = timer;
		}
	}
	
	public void AnimateAt(float now, float speed)
	{
		// Save parameters
		if (speed > 0)
		{	
			float saveTimer = timer;
			float saveLast = _timerLast;
			float saveSpeed = animateSpeed;
			animateSpeed = speed;
			
			timer = now;
			// Setting _timerLast before 0 makes every segment up to now count as passed forward,
			// so the frame looks as if it had played from the start.
			_timerLast = -1;
			Animate();
			
			timer = saveTimer;
			_timerLast = saveLast;
			animateSpeed = saveSpeed;
		}
		else if(speed < 0)
		{
			float saveTimer = timer;
			float saveLast = _timerLast;
			float saveSpeed = animateSpeed;
			animateSpeed = speed;
			
			timer = now;
			// Setting _timerLast past length makes the segments after now count as passed
			// backward.
			_timerLast = length+1;
			Animate();
			
			timer = saveTimer;
			_timerLast = saveLast;
			animateSpeed = saveSpeed;
		}
	}

}
