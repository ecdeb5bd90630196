using UnityEngine;
using ParticlePlayground;

/// <summary>
/// support animation stop and resume
/// connects with CMP_BGAnim
/// must assign a animation object to targetAnimation slot on the inspector
/// </summary>


public class CRandom20_Anim : MonoBehaviour {

    public CMP_BGAnim anim;
    //Animation
    public Animation m_Animation;

    public PlaygroundParticlesC pa;
    public PlaygroundParticlesC pb;

    void Awake()
    {
        anim.onPause += delegate ()
        {
            // A timescale of 0 freezes both particle systems in place; onPlay sets it back to 1.
            pa.particleTimescale = 0;
            pb.particleTimescale = 0;
        };

        anim.onPlay += delegate ()
        {

            pa.particleTimescale = 1;
            pb.particleTimescale = 1;
            //Animation rewind and stop the stupid destroyed-readded-goes back to beginning problem
            m_Animation.Rewind();
            
			if(CSingleton<CMapPlayer>.Instance.barTime != 0)
			{
				// Converts bars to seconds by dividing by bars per second: barTime 8 at 120
				// bars/min seeks to 4 s.
				m_Animation[m_Animation.clip.name].time = (float)(CSingleton<CMapPlayer>.Instance.barTime / (CSingleton<CMapPlayer>.Instance.m_mapAsset.m_barPerMin / 60f));
			}
			else
			{
				// The offset is applied only when barTime is exactly zero.
				m_Animation[m_Animation.clip.name].time = (float)CSingleton<CMapPlayer>.Instance.barTime +
					CSingleton<CMapPlayer>.Instance.m_mapAsset.m_timeOffset;
			}
            m_Animation.Play();
        };
    }
    
   
}
