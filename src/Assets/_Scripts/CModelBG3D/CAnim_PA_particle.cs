/*
 * Runs a particle system only while the bar time is at least 67. Its GameObject is activated
 * before play and deactivated after stop.
 */
using UnityEngine;
/// <summary>
/// CA nim_ P a_particle.
/// </summary>
public class CAnim_PA_particle : MonoBehaviour
{
    // Use this for initialization
    public CMP_BGAnim bga;
    public ParticleSystem paticle_system;
    /// <summary>
    /// Lets pause and play events reach the particles only once they have been started, so playing
    /// before bar 67 leaves them off.
    /// </summary>
    private bool started;
    void Start()
    {
        started = false;
        bga.onPause += delegate ()
        {
            if (started)
            {
                paticle_system.Pause();
            }
        };
        bga.onPlay += delegate ()
        {
            if (started)
            {
                paticle_system.Play();
            }
        };
    }

    void startParticle()
    {
        started = true;
        paticle_system.Play();
    }

    void stopParticle()
    {
        started = false;
        paticle_system.Stop();
    }

    void Update()
    {
        if (CSingleton<CMapPlayer>.Instance.barTime >= 67f)
        {
            if (!started)
            {
                paticle_system.gameObject.SetActive(true);
                startParticle();
            }
        }
        else
        {
            if (started)
            {
                stopParticle();
                paticle_system.gameObject.SetActive(false);
            }
        }
    }
}
