/*
 * Turns the knob's x into a play speed, snaps it, shows it as two digit sprites, and sends the
 * knob to the matching position. The speed is also saved for the current page type. The anim
 * method fades the line, digits and knob in at staggered times for a shared progress value from 0
 * to 1.
 */
using UnityEngine;

public class CFP_SpeedlLine : MonoBehaviour {

    public CFP_SpeedBtn lineBtn;
    public SpriteRenderer ten;
    public SpriteRenderer one;
    public SpriteRenderer dot;
    public SpriteRenderer speed;
    public Transform Number;
    public SpriteRenderer line;
    public SpriteRenderer line2;
    public BoxCollider2D coll;

    public Sprite[] digit;

    /// <summary>
    /// The two halves use different slopes. x from -500 to 0 maps to 0.2 to 1.0, and x from 0 to
    /// 500 maps to 1.0 to 2.0. For example, -500 gives (-800+1000)/1000 = 0.2.
    /// </summary>
    public void btnLoc(float x)
    {
        if (x <= 0)
        {
            x = (1.6f * x + 1000f) / 1000f;
        }
        else
        {
            x = (2f * x + 1000) / 1000f;
        }

        float unit = 0.2f;
        if (CPlayerInfo.isFullVersion())
        {
            unit = 0.1f;
        }

        // The speed rounds to the nearest step. For x=130 the speed is 1.26. With a 0.1 step the
        // remainder is 0.06, which is at least 0.05, so it rounds to 1.3. With a 0.2 step the
        // remainder is 0.06, which is below 0.1, so it rounds to 1.2.
        float mod = x % unit;
        if (mod < unit/2f)
        {
            setSpeed(x-mod);
        }
        else
        {
            setSpeed(x - mod + unit);
        }
    }

    public void setSpeed(float sp)
    {
        sp = Mathf.Clamp(sp, 0.2f, 2.01f);
        // The speed is formatted to one decimal, so "1.3" shows digit[1] and digit[3]. Character 1
        // is the separator.
        string c = string.Format("{0:0.0}", sp);
        ten.sprite = digit[(int.Parse(c[0].ToString()))];
        one.sprite = digit[(int.Parse(c[2].ToString()))];
        // This is the inverse of btnLoc's mapping. A speed of 1.3 sends the knob to (1300-1000)/2
        // = 150.
        if (sp <= 1f)
        {
            lineBtn.fadeTo((sp * 1000f - 1000f) / 1.6f);
        }
        else
        {
            lineBtn.fadeTo((sp * 1000f - 1000f) / 2f);
        }

        CGlobalMgr.SaveMgr.saveData.GetMod(CSingleton<CFreePlaySceneMgr>.Instance.pageType).speed = sp;
    }
    
    public void anim(float t)
    {
        coll.enabled = t != 0;

        // The three phases overlap: the lines run over 0 to 0.7, the numbers over 0.4 to 1, and
        // the knob over 0.6 to 1. At t=0.5, first is about 0.71, second is about 0.17, and third
        // is 0, so the knob stays hidden.
        float first = Mathf.Clamp01(t / 0.7f);
        float second = Mathf.Clamp01((t-0.4f) / 0.6f);
        float third = Mathf.Clamp01((t - 0.6f) / 0.4f);

        line.color = line2.color = Color.Lerp(new Color(1, 1, 1, 0f), Color.white, CMath.smLerp(first));
        line.transform.localScale= Vector3.Lerp(new Vector3(0.85f, 1f, 1f), Vector3.one, CMath.smLerp(first));
        line2.transform.localScale = Vector3.Lerp(new Vector3(-0.85f, 1f, 1f), new Vector3(-1f, 1f, 1f), CMath.smLerp(first));

        Number.localScale = Vector3.Lerp(new Vector3(0.8f, 1f, 1f), Vector3.one, CMath.smLerp(second));
        speed.transform.localScale = Vector3.Lerp(new Vector3(0.8f, 1f, 1f), Vector3.one, CMath.smLerp(second));

        ten.color = Color.Lerp(new Color(1, 1, 1, 0f), Color.white, CMath.smLerp(second));
        one.color = Color.Lerp(new Color(1, 1, 1, 0f), Color.white, CMath.smLerp(second));
        dot.color = Color.Lerp(new Color(1, 1, 1, 0f), Color.white, CMath.smLerp(second));
        speed.color = Color.Lerp(new Color(1, 1, 1, 0f), Color.white, CMath.smLerp(second));

        lineBtn.GetComponent<SpriteRenderer>().color = Color.Lerp(new Color(1, 1, 1, 0f), Color.white, CMath.smLerp(third));
        lineBtn.transform.localScale = Vector3.Lerp(new Vector3(2.5f, 2.5f, 1f), Vector3.one, CMath.smLerp(third));

        if (third <= 0f)
        {
            lineBtn.gameObject.SetActive(false);
        }
        else
        {
            lineBtn.gameObject.SetActive(true);
        }
    }
}
