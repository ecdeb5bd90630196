// Stand-in for Spine's SkeletonAnimation: a plain renderer component that draws nothing; enabled is whether it plays.
namespace Spine.Unity
{
    public class SkeletonAnimation : UnityEngine.MonoBehaviour { }
}
