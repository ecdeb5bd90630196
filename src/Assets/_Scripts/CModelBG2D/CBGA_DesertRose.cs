/*
 * Shows the particle system and starts the character animation when the map player's bar time
 * rises through 15, and hides and stops them when it falls back below 15. In between, play and
 * pause events from the CMP_BGAnim resume or freeze both.
 */
using UnityEngine;
/// <summary>
/// CBG a_ Desert rose.
/// </summary>
public class CBGA_DesertRose : MonoBehaviour {
    //particle system
    public CMP_BGAnim bga;
    public ParticleSystem particle;
    //mesh renderer property block
    public MeshRenderer add;
    public Color addColor;
    //animation
    public Animation character;
    //important data
    private float lastBarTime = -1;
    // Use this for initialization
    void Start()
    {
        //particle sys
        bga.onPlay += delegate ()
        {
            particle.Play(true);
            if (lastBarTime >= 15) playAnimation(character);
            updateTime();
        };

        bga.onPause += delegate ()
        {
            particle.Pause(true);
            character.Stop();
        };


    }
    void Update()
    {
        updateTime();
        // Setting the colour on the shared material changes it for every renderer that uses that
        // material.
        add.sharedMaterial.SetColor("_TintColor", addColor);
    }
    void updateTime()
    {
        // lastBarTime starts at -1, so the first call that reads a bar time of 15 or more takes
        // the switch-on branch.
        float bt = (float)CSingleton<CMapPlayer>.Instance.barTime;
        //switch on
        if (
            //cond1
            lastBarTime < 15 && bt >= 15
            )
        {
            particle.gameObject.SetActive(true);
            particle.Play(true);
            playAnimation(character);
        }
        //switch off
        else if (
            //cond1
            lastBarTime >= 15 && bt < 15
            )
        {
            particle.gameObject.SetActive(false);
            character.Stop();
        }
        lastBarTime = bt;
    }
    #region animations
    void playAnimation(Animation anim)
    {
        anim.Rewind();
        anim[anim.clip.name].speed = (CSingleton<CMapPlayer>.Instance.m_mapAsset.m_barPerMin / 60);
        // Clip time is bar time wrapped into the clip length, so bar time 17 with clip length 4
        // gives 1. An exact zero bar time gives the map's time offset instead.
        if (CSingleton<CMapPlayer>.Instance.barTime != 0)
        {
            anim[anim.clip.name].time = (float)CSingleton<CMapPlayer>.Instance.barTime % anim.clip.length;
        }
        else
        {
            anim[anim.clip.name].time = (float)CSingleton<CMapPlayer>.Instance.barTime % anim.clip.length +
                CSingleton<CMapPlayer>.Instance.m_mapAsset.m_timeOffset;
        }
        anim.Play();
    }
    #endregion
}
