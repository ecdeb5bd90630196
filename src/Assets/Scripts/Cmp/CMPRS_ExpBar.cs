/*
 * Animates an experience gain on a rank bar. setup records the starting rank, experience, gained
 * amount and boost percent, then draws the starting state. The public faction value, which
 * something else drives from 0 to 1, sets how much of the gain has been moved into the bar. Update
 * redraws only when faction has changed: it rolls surplus experience into higher ranks using
 * CPlayerInfo.getDeltaExp and refreshes both number views and the bar sprites.
 */
using UnityEngine;

public class CMPRS_ExpBar : MonoBehaviour {

    public Transform offset, expBar, expL, expM, expR, expBarOffset;
    public CNumberView rankNumber, expAddNumber;

    public GameObject mulitple;
    public CNumberView ExpboostPercent;

    [Range(0, 1)]
    public float faction;
    /// <summary>
    /// Set to -1 so the first Update after setup always redraws, since faction is never negative
    /// after clamping.
    /// </summary>
    private float factionLast = -1;

    private int expFrom, expAddFrom;
    private int rankFrom = 10;
    private int expMulti = 1;

    private int rankNow;
    private int expAddNow;
    private int expFromNow;

    // Use this for initialization
    void Start()
    {
    }

    public void setup(int rank, int exp, int expAdd, int multi)
    {
        expAddNumber.setUp();
        rankNumber.setUp();

        rankFrom = rank;
        expFrom = exp;
        expAddFrom = expAdd;
        faction = 0;
        factionLast = -1;

        expMulti = multi;

        rankNow = rankFrom;
        expFromNow = expFrom;

        // The shown gain has the boost divided back out. For example, expAdd 150 with multi 50
        // shows 150 / 1.5 = +100.
        setExp((int)(expAddFrom / (1 + expMulti/100f)));
        setRank(rankNow);
        setExpBar(((float)(expFromNow) / (float)CPlayerInfo.getDeltaExp(rankNow)) % 1f);

        if (multi == 0)
        {
            mulitple.SetActive(false);
        }
        else
        {
            mulitple.SetActive(true);
            ExpboostPercent.number = "+" + multi;
            // When the boost badge is shown, offset is moved to x = -173.
            offset.transform.localPosition = new Vector3(-173, 0, 0);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (factionLast != faction)
        {
            faction = Mathf.Clamp01(faction);
            // At faction 0 the whole gain is still waiting; at 1 none is. The part already moved
            // is added to expFromNow below.
            expAddNow = (int)Mathf.Lerp(expAddFrom, 0, faction);

            rankNow = rankFrom;
            expFromNow = expFrom;
            expFromNow += expAddFrom - expAddNow;

            // Carries overflow into later ranks. For example, if rank 3 needs 100 and expFromNow
            // is 130, the bar ends at rank 4 with 30.
            while (expFromNow >= CPlayerInfo.getDeltaExp(rankNow))
            {
                expFromNow -= CPlayerInfo.getDeltaExp(rankNow);
                rankNow++;
            }

            setExp((int)(expAddNow / (1 + expMulti / 100f)));
            setRank(rankNow);
            setExpBar(((float)(expFromNow) / (float)CPlayerInfo.getDeltaExp(rankNow)) % 1f);
            factionLast = faction;
        }
    }

    void setRank(int rank)
    {
        string rankStr = rank.ToString();

        // Pads the rank with trailing spaces to four characters, so "7" becomes "7   ".
        for (int i = rankStr.Length; i < 4; i++)
        {
            rankStr += " ";
        }
        rankNumber.number = rankStr;
    }

    void setExp(int exp)
    {
        string expStr = exp.ToString();

        expAddNumber.number = "+" + expStr;
    }

    void setExpBar(float t)
    {
        t = Mathf.Clamp01(t);

        // The middle piece is scaled and the right cap moved by the same factor, so the cap stays
        // at the end of the fill.
        expM.localScale = new Vector3(t * 2.745f, 1, 1);
        expR.localPosition = new Vector3(320 * t * 2.745f, 0, 1);

        // Below 5% the whole bar shrinks linearly from 1 down to 0.1 scale. At t = 0.025 the scale
        // is 0.55 and the offset is 13 - 13/0.55 ≈ -10.6.
        if (t < 0.05f)
        {
            expBar.localScale = new Vector3(t / 0.05f * 0.9f + 0.1f, 1, 1);
            expBarOffset.localPosition = new Vector3(13 - (13 / expBar.localScale.x), 0, 0);
        }
        else
        {
            expBar.localScale = Vector3.one;
            expBarOffset.localPosition = Vector3.zero;
        }
    }
}
