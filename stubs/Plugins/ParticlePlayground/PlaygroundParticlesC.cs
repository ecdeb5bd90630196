// Stand-in for Particle Playground's PlaygroundParticlesC: a plain particle renderer that draws nothing, with its time scale.
namespace ParticlePlayground
{
    public class PlaygroundParticlesC : UnityEngine.MonoBehaviour
    {
        public float particleTimescale = 1f;
    }
}
