/*
 * Shows the grade of the latest note hit. setGrade turns on one of the perfect, good or miss
 * sprites, bumps _wrap's scale and restarts _timer. Update shrinks _wrap back to 1 at 4.5 units
 * per second and fades the sprites out between 1 and 2 seconds. While the last two grades were
 * both PERFECT, it also fades the _p2 overlay during the first second.
 */
using UnityEngine;

public class CMP_GradeMeter : MonoBehaviour
{
    public SpriteRenderer _p, _p2, _g, _m;

    public Transform _wrap;

    private float _timer = 0;

    private ENoteHitGrade lastGrade = ENoteHitGrade.NO;
    private ENoteHitGrade currentGrade = ENoteHitGrade.NO;
    void Start()
    {
        _p.gameObject.SetActive(false);
        _m.gameObject.SetActive(false);
        _g.gameObject.SetActive(false);
    }

    void Update()
    {
        if (_wrap.localScale.x > 1)
        {
            _wrap.localScale -= new Vector3(4.5f, 4.5f, 4.5f) * Time.deltaTime;
            if (_wrap.localScale.x < 1)
                _wrap.localScale = Vector3.one;
        }

        // Once _timer reaches 2 it stops advancing, and nothing below runs again until setGrade
        // resets it.
        if (_timer < 2)
        {
            if (_timer > 1)
            {
                // Alpha falls linearly from 1 at _timer 1 to 0 at _timer 2.
                Color fade = new Color(1, 1, 1, 2 - _timer);
                _p.color = fade;
                _m.color = fade;
                _g.color = fade;
            }

            if ((currentGrade == ENoteHitGrade.PERFECT) && (lastGrade == currentGrade) && (_timer < 1))
            {
                _p2.gameObject.SetActive(true);
                // Quadratic fade: at _timer 0.5 the alpha is 0.25.
                _p2.color = new Color(1, 1, 1, (1 - _timer) * (1 - _timer) / 1);
            }
            else
            {
                _p2.gameObject.SetActive(false);
            }
            _timer += Time.deltaTime;
        }
    }

    public void setGrade(ENoteHitGrade grade)
    {
        lastGrade = currentGrade;
        currentGrade = grade;

        if (grade == ENoteHitGrade.PERFECT)
        {
            _p.gameObject.SetActive(true);
            _m.gameObject.SetActive(false);
            _g.gameObject.SetActive(false);
            // The bump is divided by the square of the current scale, so repeated hits add less
            // each time: 1 becomes 1.3, and the next hit adds about 0.18. ClampMagnitude limits
            // the vector length, so a uniform scale stops at about 2.5/√3 ≈ 1.44.
            _wrap.localScale += new Vector3(0.3f, 0.3f, 0.3f) / _wrap.localScale.x / _wrap.localScale.x;
            _wrap.localScale = Vector3.ClampMagnitude(_wrap.localScale, 2.5f);
        }
        else if (grade == ENoteHitGrade.GOOD)
        {
            _p.gameObject.SetActive(false);
            _m.gameObject.SetActive(false);
            _g.gameObject.SetActive(true);
            _wrap.localScale += new Vector3(0.2f, 0.2f, 0.2f) / _wrap.localScale.x / _wrap.localScale.x;
            _wrap.localScale = Vector3.ClampMagnitude(_wrap.localScale, 2.5f);
        }
        else if (grade == ENoteHitGrade.MISS)
        {
            _p.gameObject.SetActive(false);
            _m.gameObject.SetActive(true);
            _g.gameObject.SetActive(false);
            _wrap.localScale += new Vector3(0.18f, 0.18f, 0.18f) / _wrap.localScale.x / _wrap.localScale.x;
            _wrap.localScale = Vector3.ClampMagnitude(_wrap.localScale, 2.1f);
        }

        // Restores full opacity after a fade. For NO, no branch runs, so the sprites stay as they
        // were but are made opaque and the timer restarts.
        _p.color = Color.white;
        _m.color = Color.white;
        _g.color = Color.white;
        _timer = 0;
    }
}
