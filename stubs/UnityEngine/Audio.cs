// Stand-in for Unity's audio: plays no sound, but a playing source's time advances in real time
// and stops at the clip's end, as the game's clock expects.
using System;

namespace UnityEngine
{
    /// <summary>A blank placeholder sound: a name, a length and a frequency.</summary>
    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency == 0 ? 0 : (float)samples / frequency; } }
        /// <summary>
        /// The stream flag is ignored and no sample data is held, while Unity allocates the clip's
        /// samples.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
        public bool UnloadAudioData() { return true; }
    }

    public class AudioSource : Behaviour, IEngineDriven
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        bool playing;
        double startedAt;     // real time at which time 0 of the clip was (while playing)
        float pausedAt;
        bool paused;

        public bool isPlaying { get { Check(); return playing; } }

        public float time
        {
            get
            {
                if (!playing) return pausedAt;
                Check();
                return playing ? (float)((Engine.RealTime - startedAt) * pitch) : pausedAt;
            }
            set
            {
                pausedAt = Mathf.Clamp(value, 0, clip == null ? 0 : clip.length);
                if (playing) startedAt = Engine.RealTime - pausedAt / pitch;
            }
        }
        public int timeSamples
        {
            get { return clip == null ? 0 : (int)(time * clip.frequency); }
            set { if (clip != null) time = (float)value / clip.frequency; }
        }

        // Stops (or loops) at the clip's end.
        void Check()
        {
            if (!playing || clip == null) return;
            double t = (Engine.RealTime - startedAt) * pitch;
            if (t < clip.length) return;
            if (loop && clip.length > 0) { startedAt += clip.length / pitch * Math.Floor(t / clip.length); return; }
            playing = false;
            pausedAt = 0;
        }

        // Play on a paused source goes on from where it was paused, as UnPause does.
        public void Play()
        {
            if (clip == null) return;
            if (paused) { UnPause(); return; }
            playing = true;
            startedAt = Engine.RealTime;
            pausedAt = 0;
        }
        public void PlayDelayed(float delay) { Play(); startedAt += delay; }
        public void Stop() { playing = paused = false; pausedAt = 0; }
        public void Pause() { if (!playing) return; pausedAt = time; playing = false; paused = true; }
        public void UnPause()
        {
            if (playing || clip == null) return;
            playing = true;
            paused = false;
            startedAt = Engine.RealTime - pausedAt / pitch;
        }
        public void PlayOneShot(AudioClip oneShot) { PlayOneShot(oneShot, 1f); }
        public void PlayOneShot(AudioClip oneShot, float volumeScale) { }
        /// <summary>
        /// Spectrum and output reads give only zeros here, as nothing is mixed; Unity returns the
        /// data of the sound being played.
        /// </summary>
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) { Array.Clear(samples, 0, samples.Length); }
        public float[] GetSpectrumData(int numSamples, int channel, FFTWindow window) { return new float[numSamples]; }
        public float[] GetOutputData(int numSamples, int channel) { return new float[numSamples]; }

        void IEngineDriven.Lifecycle(string name)
        {
            if (name == "OnEnable" && playOnAwake && !playing) Play();
            if (name == "OnDisable") Stop();
        }
    }

    public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }
    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
