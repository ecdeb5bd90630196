/*
 * Drives an avatar's Animator from free-play events. Update matches animation speed to the song's
 * tempo once scene setup ends, OnMove and OnStop switch the "Moving" bool, and OnCollision fires a
 * trigger, plays a hit sound and reports an achievement.
 */
using UnityEngine;

public class CAvatorBehavior : MonoBehaviour {
    public CFP_Avator avator;
    public Animator anim;
    public AudioClip m_soundHitWall;

    public bool UsedMovingEvent = false;
    public bool UsedCollisionEvent = false;

    /// <summary>
    /// Tracks the last value written to "Moving", so SetBool runs only when the state actually
    /// changes.
    /// </summary>
    bool moving = false;
    
	void Start () {
	}

    void FreePlayLoadEnded() { }
	
	// Update is called once per frame
	void Update () {
        if ((CSingleton<CFreePlaySceneMgr>.Instance != null) && (CSingleton<CFreePlaySceneMgr>.Instance.m_setupEnd))
            anim.speed = CSingleton<CFreePlaySceneMgr>.Instance.m_currentSong.BPM / 180f;
	}

    public void OnMove()
    {
        if (UsedMovingEvent && !moving)
        {
            anim.SetBool("Moving", true);
            moving = true;
        }
    }

    public void OnStop()
    {
        if (UsedMovingEvent && moving)
        {
            anim.SetBool("Moving", false);
            moving = false;
        }
    }

    public void OnCollision()
    {        
        if (UsedCollisionEvent)
            anim.SetTrigger("Collision");
        if (m_soundHitWall != null)
        {
            // Volume grows with impact speed; a speed of 1500 gives 1500/15000 + 0.1 = 0.2.
            float volume = (avator.m_rigidbody.velocity.magnitude / 15000 + 0.1f);
            CSFX_Mgr.Play(m_soundHitWall, volume);
        }
        CSocial.g_instance.reportAchievement("ACHIEVEMENT_ID_PLACEHOLDER");
    }
}
