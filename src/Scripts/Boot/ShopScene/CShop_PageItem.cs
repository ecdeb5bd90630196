/*
 * Slides a page of item cards in and out of a four-column grid with staggered timing.
 * setVisible(true) activates the page and runs the timer backward, so the cards rise into place.
 * setVisible(false) runs the timer forward, so the cards drop 893 units and the page then
 * deactivates. resetShopState removes the full-version card once the player owns the full version
 * and snaps the remaining cards to their shown or hidden slots.
 */
using UnityEngine;
using System.Collections.Generic;

public class CShop_PageItem : MonoBehaviour
{
    public List<CShop_Item_Item> items;
    public CShop_Item_Item fullver;

    [SerializeField]
    float _timerLast = 0.0f;
    [SerializeField]
    float _timer = 0.0f;
    float _ta;
    float _tb;
    [SerializeField]
    float _speed = -1.0f;

    public void Start()
    {
        // The page stays inactive until setVisible(true).
        gameObject.SetActive(false);
    }

    public void setVisible(bool vis)
    {
        if (!vis)
        {
            _speed = 1;
        }
        else
        {

            gameObject.SetActive(true);

            // If hiding has passed the end of the card moves, which is 0.1*(n-1)+0.3 (0.6 for 4
            // cards), the timer is clamped so showing starts at once instead of first waiting
            // through the trailing 0.5 seconds.
            if (_speed > 0 && _timer > 0.1f * (items.Count - 1) + 0.3f)
            {
                _timer = 0.1f * (items.Count - 1) + 0.3f;
                _timerLast = 0.1f * (items.Count - 1) + 0.3f;
            }

            _speed = -1;
        }
    }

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
            return Mathf.Clamp01((_timer - _ta) / (_tb - _ta));
        }
    }

    void anim(float speed)
    {
        // Forward motion runs to 0.1*(n-1)+0.8, adding a 0.5 second pause after the last card
        // moves before the page deactivates.
        if (speed > 0 && _timer < 0.1f * (items.Count - 1) + 0.3f + 0.5f
            || speed < 0 && _timer > 0)
        {
            _timer += speed * Time.deltaTime;
            _timer = Mathf.Clamp(_timer, 0, 0.1f * (items.Count - 1) + 0.3f + 0.5f);

            for (int i = 0; i < items.Count; i++)
            {
                // Card i moves during a 0.3 second window starting at 0.1*(n-1-i). With 4 cards,
                // card 3 moves during 0 to 0.3 and card 0 during 0.3 to 0.6. Card 3 therefore
                // leaves first, and card 0 returns first.
                if (inside(0.1f * (items.Count - 1 - i), 0.1f * (items.Count - 1 - i) + 0.3f))
                {
                    // Column i%4 sits at x = -690 + 460*column, and row i/4 steps down by 460. The
                    // hidden y is 893 below the shown y.
                    items[i].transform.localPosition = Vector3.Lerp(new Vector3(-690 + i % 4 * 460, 33 + -460 * (i / 4), 0), new Vector3(-690 + i % 4 * 460, -860 + -460 * (i / 4), 0), CMath.smLerp(t));
                }
            }

            if (speed > 0.0f && _timer >= 0.1f * (items.Count - 1) + 0.3f + 0.5f)
            {
                gameObject.SetActive(false);
            }

            _timerLast = _timer;
        }
    }

    void Update()
    {
        anim(_speed);
    }

    public void resetShopState()
    {
        var saveData = CGlobalMgr.SaveMgr.saveData;

        // The full-version card is dropped once FullVersion equals FULL. The Contains check keeps
        // this from running twice.
        if (saveData.PlayerInfo.FullVersion == saveData.PlayerInfo.FULL && items.Contains(fullver))
        {
            items.Remove(fullver);
            fullver.gameObject.SetActive(false);
        }

        // An inactive page, or a timer at or beyond the end of the card moves, counts as hidden,
        // so the cards are placed in their lowered slots.
        if (!gameObject.activeSelf || _timer >= 0.1f * (items.Count - 1) + 0.3f)
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i].transform.localPosition = new Vector3(-690 + i % 4 * 460, -860 + -460 * (i / 4), 0);
            }
        }
        else
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i].transform.localPosition = new Vector3(-690 + i % 4 * 460, 33 + -460 * (i / 4), 0);
            }
        }
    }
}
