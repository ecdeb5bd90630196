/*
 * Raises the tab 40 units in y over 0.2 seconds when activated and lowers it when deactivated. It
 * also swaps the button sprites so an active tab looks pressed. setActive only sets the direction.
 * Update moves _timer each frame, and the position is derived from that timer.
 */
using UnityEngine;

public class CShop_TitleBtn : MonoBehaviour {

    public CUI_Button btn;
    public SpriteRenderer back;
    public SpriteRenderer rend;
    Sprite up;
    Sprite down;
    float _timerLast;
    float _timer;
    float _ta;
    float _tb;
    float _speed = -1;
    public void setActive(bool act)
    {
        if (act)
        {
            _speed = 1;
        }
        else
        {
            _speed = -1;
        }
        back.gameObject.SetActive(act);
        
        // The original sprites are cached on the first call so that deactivating can restore them.
        if (up == null)
        {
            up = btn.btn_up;
            down = btn.btn_down;
        }


        if (act)
        {
            btn.btn_up = down;
            btn.btn_down = down;
        }                    
        else
        {
            btn.btn_up = up;
            btn.btn_down = down;
            btn.sp.sprite = up;
        }


    }
	
	// Update is called once per frame
	void Update () {

        anim(_speed);
	}


    /// <summary>
    /// This also stores the range read by t. It returns true if the current or previous timer lies
    /// in [a, b].
    /// </summary>
    bool inside(float a, float b)
    {
        _ta = a;
        _tb = b;
        bool now = _timer >= a && _timer <= b;
        bool last = _timerLast >= a && _timerLast <= b;
        return now || last;
    }

    float t
    {
        get
        {
            // For example, a timer of 0.1 over the range 0..0.2 gives 0.5.
            return Mathf.Clamp01((_timer - _ta) / (_tb - _ta));
        }
    }

    void anim(float speed)
    {


        // The timer moves only while it has room in the current direction. At ±1 per second it
        // takes 0.2 s and then stops at 0 or 0.2.
        if (
            (speed > 0 && _timer < 0.2f) 
            ||
            (speed < 0 && _timer > 0f) 
            
            )
        {
            _timer += speed * Time.deltaTime;
            _timer = Mathf.Clamp(_timer, 0f, 0.2f);


            if (inside(0f, 0.2f))
            {
                float x = transform.localPosition.x;
                transform.localPosition = Vector3.Lerp(new Vector3(x, 0, 0), new Vector3(x, 40, 0), CMath.smLerp(t));
            }

            _timerLast = _timer;
        }



    }


}
