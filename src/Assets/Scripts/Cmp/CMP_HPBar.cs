/*
 * Shows health as bar width and glow colour, easing the shown value toward the target set through
 * hp. It is used only in Bleed mode; otherwise setUp centres the grade markers and destroys the
 * bar's object.
 */
using UnityEngine;

public class CMP_HPBar : MonoBehaviour
{
    [SerializeField]
    private float _hp;
    private float _hp_buffer;

    public float hp
    {
        // Targets are clamped to 0..1.
        set { _hp = Mathf.Clamp01(value); }
    }

    public Transform gradeL, gradeR;
    public SpriteRenderer glow, bar;

    void Start()
    {
    }

    public void setUp()
    {
        if (CMapPlayer.Instance.m_mode.Bleed)
        {
            gradeL.localPosition = new Vector3(-40, 0, 0);
            gradeR.localPosition = new Vector3(40, 0, 0);
            hp = 1f;
        }
        else
        {
            gradeL.localPosition = Vector3.zero;
            gradeR.localPosition = Vector3.zero;
            Destroy(this.gameObject);
        }
    }

    void Update()
    {
        if (!Mathf.Approximately(_hp_buffer, _hp))
        {
            // Moving 10 * deltaTime of the gap each frame gives an eased approach; updates stop
            // once Approximately considers the values equal.
            _hp_buffer = Mathf.Lerp(_hp_buffer, _hp, 10 * Time.deltaTime);

            // Full health gives an x scale of 0.976, zero health gives 0.
            bar.transform.localScale = Vector3.Lerp(new Vector3(0f, 0.7f, 1f), new Vector3(0.976f, 0.7f, 1f), _hp_buffer);

            // Three colour bands: red to orange below 0.33, orange to light green up to 0.66,
            // light green to cyan above; e.g. 0.5 blends about 52% from orange toward light green.
            if (_hp_buffer > 0.66f)
            {
                glow.color = Color.Lerp(new Color(0.5f, 1f, 0.5f), new Color(0f, 1f, 1f), (_hp_buffer - 0.66f) / 0.33f);
            }
            else if (_hp_buffer > 0.33f)
            {
                glow.color = Color.Lerp(new Color(1f, 0.5f, 0f), new Color(0.5f, 1f, 0.5f), (_hp_buffer - 0.33f) / 0.33f);
            }
            else
            {
                glow.color = Color.Lerp(new Color(1f, 0f, 0f), new Color(1f, 0.5f, 0f), _hp_buffer / 0.33f);
            }
        }
    }
}
