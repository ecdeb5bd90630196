/*
 * Animates one shop item card between its grid slot and an enlarged detail view. Pressing btn
 * hides that button, shows the frame and gobal, records the card's position and sets _speed to 1.
 * Pressing blackBtn sets _speed back to -1. Every frame, Update moves _timer between 0 and 0.5
 * seconds in that direction, and anim maps the timer to colours, sizes and positions through the
 * inside and t pair.
 */
using UnityEngine;

public class CShop_Item_Item : MonoBehaviour
{
    public CUI_Button btn;
    public CShop_Song_Item_frame frame;
    public Transform wrap;
    public Transform nameSp;
    public Transform Bit;
    public SpriteRenderer black;
    public CUI_Button blackBtn;
    public Transform gobal;
    public CUI_Button purchaseBtn;
    public SpriteRenderer icon;

    public GameObject words;

    public string itemID;

    /// <summary>
    /// Position recorded when the card opens. The card moves from here to (0,-55,0) and back.
    /// </summary>
    Vector3 localPos;

    float _timerLast = 0.0f;
    float _timer = 0.0f;
    float _ta;
    float _tb;
    /// <summary>
    /// Starting at -1 keeps the card closed. anim only acts while the timer can still move in the
    /// current direction.
    /// </summary>
    float _speed = -1.0f;

    // Use this for initialization
    void Start()
    {
        frame.gameObject.SetActive(false);

        btn.onPressedEvent += delegate()
        {
            btn.gameObject.SetActive(false);
            frame.gameObject.SetActive(true);
            gobal.gameObject.SetActive(true);

            // Pushes wrap to z -1000 while open. It is set back to 0 when closing completes.
            wrap.localPosition = new Vector3(0, 0, -1000);

            CSingleton<CShopSceneMgr>.Instance.sendUIMinmumMessage();

            _speed = 1.0f;

            btn.sp.sprite = btn.btn_up;

            localPos = transform.localPosition;

            icon.transform.localPosition = new Vector3(0, 0, -60);

            // Clears the purchase button's handlers each time the card opens.
            purchaseBtn.unSubAllEvent();
        };

        blackBtn.onPressedEvent += delegate()
        {
            _speed = -1.0f;
        };

        gobal.gameObject.SetActive(false);
    }

    /// <summary>
    /// True when the current or previous timer lies in [a,b], so the frame that leaves a range
    /// still writes the clamped end value. Also stores a and b for t, so t must be read after the
    /// matching call.
    /// </summary>
    bool inside(float a, float b)
    {
        _ta = a;
        _tb = b;
        var now = _timer >= a && _timer <= b;
        var last = _timerLast >= a && _timerLast <= b;

        return now || last;
    }

    float t
    {
        get
        {
            // Example: with the range [0,0.3] and a timer of 0.15, t is 0.5.
            return Mathf.Clamp01((_timer - _ta) / (_tb - _ta));
        }
    }

    void anim(float speed)
    {
        if (speed > 0 && _timer < 0.5f
            || speed < 0 && _timer > 0)
        {
            _timer += speed * Time.deltaTime;
            _timer = Mathf.Clamp(_timer, 0, 0.5f);

            // The words appear from 0.3 seconds when opening and hide below 0.3 seconds when
            // closing.
            if (speed > 0.0f && _timer >= 0.3f)
            {
                words.SetActive(true);
            }

            if (speed < 0.0f && _timer < 0.3f)
            {
                words.SetActive(false);
            }

            if (inside(0.0f, 0.3f))
            {
                black.color = Color.Lerp(new Color(0, 0, 0, 0), new Color(0, 0, 0, 0.8f), t);
                // Over the first 0.3 seconds the frame grows from 270x270 to 950x500.
                frame.m_size = Vector2.Lerp(new Vector3(270, 270), new Vector2(950, 500), CMath.smLerp(t));
                transform.position = Vector3.Lerp(localPos, new Vector3(0, -55, 0), CMath.smLerp(t));
                nameSp.localPosition = Vector3.Lerp(new Vector3(0, 125, -100), new Vector3(-288, 223, -100), CMath.smLerp(t));
                Bit.localPosition = Vector3.Lerp(new Vector3(100, -110, -100), new Vector3(400, -182, -100), CMath.smLerp(t));
                icon.transform.localPosition = Vector3.Lerp(new Vector3(0, 0, -100), new Vector3(-288, 0, -100), CMath.smLerp(t));
            }

            if (inside(0.25f, 0.5f))
            {
                // The purchase button slides up between 0.25 and 0.5 seconds, overlapping the end
                // of the first stage.
                purchaseBtn.transform.localPosition = Vector3.Lerp(new Vector3(0, -680, -1500), new Vector3(0, -540, -1500), CMath.smLerp(t));
            }

            // Nothing happens at the end of opening. When closing reaches 0, the closed layout is
            // restored.
            if (speed > 0.0f && _timer >= 0)
            {
            }
            else if (speed < 0.0f && _timer <= 0)
            {
                btn.gameObject.SetActive(true);
                frame.gameObject.SetActive(false);
                gobal.gameObject.SetActive(false);

                wrap.localPosition = new Vector3(0, 0, 0);

                icon.transform.localPosition = new Vector3(0, 0, 10);
            }

            _timerLast = _timer;
        }
    }

    // Update is called once per frame
    void Update()
    {
        anim(_speed);
    }
}
