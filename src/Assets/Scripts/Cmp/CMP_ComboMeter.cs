/*
 * Shows the combo count with up to seven digit sprites, briefly enlarges two transforms on each
 * new count, and fades digits out once the combo drops to 3 or below. setNumbers sets the state;
 * Update animates the fade and the pop from it.
 */
using UnityEngine;

public class CMP_ComboMeter : MonoBehaviour
{
    public SpriteRenderer[] digits;

    public Sprite[] numbers;

    public Transform warp, warp2;

    private bool _fadeOut = false;
    private float _timer = 0f;

    private int _combo = 0;
    private int _comboPeak = 0;

    private bool _pop = false;
    private bool _popPeak;

    private float _popTimer = 0f;

    void Start()
    {
        // Loops here assume at least seven digit renderers.
        for (int i = 0; i < 7; i++)
        {
            digits[i].gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (_fadeOut)
        {
            // Alpha is 1 - _timer; the timer stops after passing 1, so alpha ends at or slightly
            // below 0.
            if (_timer <= 1f)
            {
                _timer += Time.deltaTime;
                for (int i = 0; i < 7; i++)
                {
                    digits[i].color = new Color(1, 1, 1, 1 - _timer);
                }
            }           
        }

        if (_pop)
        {
            _popTimer += Time.deltaTime;
            // The pop lasts 0.05 seconds: scale 1.25 for a new peak, 1.15 otherwise, then back to
            // 1.
            if (_popTimer < 0.05f)
            {
                if (_popPeak)
                {
                    warp.localScale = new Vector3(1.25f, 1.25f, 1.25f);
                    warp2.localScale = new Vector3(1.25f, 1.25f, 1.25f);
                }
                else
                {
                    warp.localScale = new Vector3(1.15f, 1.15f, 1.15f);
                    warp2.localScale = new Vector3(1.15f, 1.15f, 1.15f);
                }
            }
            else
            {
                warp.localScale = new Vector3(1f, 1f, 1f);
                warp2.localScale = new Vector3(1f, 1f, 1f);
                _pop = false;
            }
        }
    }

    public void setNumbers(int num)
    {
        // Counts of 3 or less start the fade; any larger count cancels it and restores full
        // opacity.
        if (num > 3)
        {
            _fadeOut = false;
            _timer = 0f;
            for (int i = 0; i < 7; i++)
            {
                digits[i].color = Color.white;
            }
            string numStr = num.ToString();
            // digits[0] holds the lowest digit; 125 sets digits 0..2 to 5, 2, 1 and hides the
            // rest. Counts must stay within seven digits.
            for (int i = 0; i < numStr.Length; i++)
            {
                digits[i].gameObject.SetActive(true);
                digits[i].sprite = numbers[int.Parse(numStr[numStr.Length - i - 1].ToString())];
            }

            for (int i = numStr.Length; i < 7; i++)
            {
                digits[i].gameObject.SetActive(false);
            }

            _combo = num;
            // The peak is never lowered here, so only combos beyond the best so far get the larger
            // pop.
            if (_combo > _comboPeak)
            {
                _popPeak = true;
                _comboPeak = _combo;
            }
            else
            {
                _popPeak = false;
            }

            _pop = true;
            _popTimer = 0f;
        }
        else
        {
            _fadeOut = true;
        }
    }

    /// <summary>
    /// A separate one-second iTween fade across every digit, independent of the _fadeOut path.
    /// </summary>
    public void fadeOut()
    {
        for (int i = 0; i < digits.Length; i++)
        {
            iTween.FadeTo(digits[i].gameObject, 0f, 1f);
        }
    }
}
