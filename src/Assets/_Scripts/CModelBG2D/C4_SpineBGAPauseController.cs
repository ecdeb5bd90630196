using UnityEngine;

using Spine.Unity;

/// <summary>
/// CALDAREX spine BG pause controller.
/// </summary>
public class C4_SpineBGAPauseController : MonoBehaviour
{
    //Which skeleton you wish to pause
    public SkeletonAnimation[] skeletons; // Can also be SkeletonAnimator.
    
    public CMP_BGAnim CMP_BGAnimScript;
    void Start()
    {
        CMP_BGAnimScript.onPause += () => {
            setShouldUpdate(false);
        };

        CMP_BGAnimScript.onPlay += () => { 
            setShouldUpdate(true);
            
        };
    }
    void setShouldUpdate(bool shouldUpdate)
    {
        foreach (SkeletonAnimation skeleton in skeletons)
        {
            skeleton.enabled = shouldUpdate;
        }
    }
}
