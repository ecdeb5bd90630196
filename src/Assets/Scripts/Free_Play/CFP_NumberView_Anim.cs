/*
 * Animates a zero-padded seven-digit counter from 0 up to a target. The string overload shows text
 * directly and stops the animation.
 */
using UnityEngine;

public class CFP_NumberView_Anim : MonoBehaviour
{
    public CNumberView numberView;

    public int target;

    public float now;

    void Start()
    {

    }

    void Update()
    {
        if (Mathf.Abs(target - now) > 0.5f)
        {
            now = Mathf.Lerp(now, target, 20 * Time.deltaTime);

            if (Mathf.Abs(target - now) < 0.5f)
                now = target;

            // For example, 1234 is shown as "0001234".
            numberView.number = string.Format("{0:0000000}", now);
        }
    }

    public void setNumber(int number)
    {
        now = 0;
        target = number;
    }

    public void setNumber(string number)
    {
        // Making now equal target keeps Update from overwriting the text just set.
        now = target;
        numberView.number = number;
    }
}
