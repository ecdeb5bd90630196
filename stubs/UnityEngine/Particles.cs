// Stand-in for Unity's particle system: draws nothing; it keeps whether it plays and how many particles were emitted.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float emissionRate;
        public int particleCount { get; private set; }
        public bool isPlaying { get; private set; }
        public void Emit(int count) { particleCount += count; }
        public void Clear() { particleCount = 0; }
        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        public void Play(bool withChildren) { foreach (ParticleSystem p in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }) p.Play(); }
        public void Pause(bool withChildren) { foreach (ParticleSystem p in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }) p.Pause(); }
        public void Stop() { isPlaying = false; particleCount = 0; }
        public float startLifetime = 5f;
    }
}
