using UnityEngine;

/// <summary>
/// support animation stop and resume, modified version 
/// connects with CMP_BGAnim
/// must assign a animation object to targetAnimation slot on the inspector
/// </summary>
public class C4_Animation_Pause : MonoBehaviour
{
    // Pause the animation if the game is paused
    public CMP_BGAnim CMP_BGAnim;
    
    public Animation targetAnimation;

    void Start()
    {
        CMP_BGAnim.onPause += pauseAnimation;
        CMP_BGAnim.onPlay += startAnimation;
    }

    void pauseAnimation()
    {
        targetAnimation.Stop();
    }
    
    void startAnimation()
    {
        targetAnimation.Rewind();

        if (CSingleton<CMapPlayer>.Instance.barTime != 0)
        {
            targetAnimation[targetAnimation.clip.name].time =
                (float)(CSingleton<CMapPlayer>.Instance.barTime / (CSingleton<CMapPlayer>.Instance.m_mapAsset.m_barPerMin / 60f));
        }
        else
        {
            targetAnimation[targetAnimation.clip.name].time =
                (float)(CSingleton<CMapPlayer>.Instance.barTime / (CSingleton<CMapPlayer>.Instance.m_mapAsset.m_barPerMin / 60f))
                + CSingleton<CMapPlayer>.Instance.m_mapAsset.m_timeOffset;
        }
        targetAnimation.Play();
    }
}
