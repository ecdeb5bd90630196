/*
 * Starts and stops two Animation components as the map player's bar time crosses fixed thresholds.
 * Update and onPlay both call updateTime, which compares the previous bar time with the current
 * one. onPause stops both animations.
 */
using UnityEngine;
/// <summary>
/// CBG a_ ceonguk.
/// </summary>
public class CBGA_ceonguk : MonoBehaviour {
    //BGA anim callback
    public CMP_BGAnim bga;
    //animation reference
    public Animation fragment;
    public Animation thrunder;
    //variables
    float lastBarTime;
	void Start () {
        bga.onPlay += delegate ()
        {
            // Clearing lastBarTime makes resuming past a threshold count as an upward crossing, so
            // the animation restarts, for example when play resumes at bar 20.
            lastBarTime = 0;
            updateTime();
        };

        bga.onPause += delegate ()
        {
            fragment.Stop();
            thrunder.Stop();
        };
    }
    //update
    void Update () {
        updateTime();
	}
    void updateTime()
    {
        // Each threshold fires only on a crossing. Going up from below starts the animation, and a
        // value equal to the threshold counts as crossed. Seeking back below it stops the
        // animation. The two thresholds are tested independently, so one frame can trigger both.
        float bt = (float)CSingleton<CMapPlayer>.Instance.barTime;
        //switch on
        if (
            //cond1
            lastBarTime < 2 && bt >= 2
            )
        {
            playAnimation(fragment);
        }
        //switch off
        else if (
            //cond1
            lastBarTime >= 2 && bt < 2
            )
        {
            fragment.Stop();
        }
        //second animation
        if (
            //cond1
            lastBarTime < 17.9375f && bt >= 17.9375f
            )
        {
            playAnimation(thrunder);
        }
        //switch off
        else if (
            //cond1
            lastBarTime >= 17.9375f && bt < 17.9375f
            )
        {
            thrunder.Stop();
        }
        lastBarTime = bt;
    }
    void playAnimation(Animation anim)
    {
        anim.Rewind();
        // Plays the clip at bars per second, so each second of clip time is one bar.
        anim[anim.clip.name].speed = (CSingleton<CMapPlayer>.Instance.m_mapAsset.m_barPerMin / 60);
        if (CSingleton<CMapPlayer>.Instance.barTime != 0)
        {
            // Wraps the bar time into the clip's length. For example, bar time 2.5 on a 2-second
            // clip starts the clip at 0.5.
            anim[anim.clip.name].time = (float)CSingleton<CMapPlayer>.Instance.barTime % anim.clip.length;
        }
        else
        {
            anim[anim.clip.name].time = (float)CSingleton<CMapPlayer>.Instance.barTime % anim.clip.length +
                CSingleton<CMapPlayer>.Instance.m_mapAsset.m_timeOffset;
        }
        anim.Play();
    }
}
