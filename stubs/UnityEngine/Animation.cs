// Stand-in for Unity's animation: clips move nothing, but Animation and Animator keep their state, time and
// parameters, and a clip's AnimationEvents are sent as messages to the object when the clip's time passes them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    [Serializable]
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
    }

    public sealed class AnimationClip : Object
    {
        readonly List<AnimationEvent> _events = new List<AnimationEvent>();
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
        public AnimationEvent[] events { get { return _events.ToArray(); } set { _events.Clear(); _events.AddRange(value); } }
        public void AddEvent(AnimationEvent evt) { _events.Add(evt); _events.Sort((a, b) => a.time.CompareTo(b.time)); }
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve() : this(new Keyframe[0]) { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public float Evaluate(float t)
        {
            if (keys == null || keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    float u = (t - a.time) / (b.time - a.time);
                    return Mathf.Lerp(a.value, b.value, u * u * (3 - 2 * u));
                }
            return keys[keys.Length - 1].value;
        }
    }

    // One clip being played: advances, fires the events it passes, wraps or ends.
    internal sealed class ClipPlayer
    {
        internal AnimationClip clip;
        internal float time;
        internal bool playing;
        internal bool loop;

        internal void Start(AnimationClip c, bool loops) { clip = c; time = 0; playing = true; loop = loops; firedAtStart = false; }
        bool firedAtStart;

        internal void Advance(float dt, GameObject target)
        {
            if (!playing || clip == null) return;
            float from = time, to = time + dt;
            if (!firedAtStart) { firedAtStart = true; from = -1e-6f; }
            foreach (AnimationEvent e in clip.events)
                if (e.time > from && e.time <= Math.Min(to, clip.length)) Fire(e, target);
            time = to;
            if (time < clip.length) return;
            if (loop && clip.length > 0) { time %= clip.length; firedAtStart = false; }
            else { time = clip.length; playing = false; }
        }

        static void Fire(AnimationEvent e, GameObject target)
        {
            object arg = e.objectReferenceParameter != null ? e.objectReferenceParameter
                       : e.stringParameter != null ? e.stringParameter
                       : e.intParameter != 0 ? (object)e.intParameter : e.floatParameter;
            GameObject.Deliver(target, e.functionName, arg);
        }
    }

    public sealed class AnimationState
    {
        internal readonly ClipPlayer player = new ClipPlayer();
        public string name { get { return player.clip.name; } }
        public AnimationClip clip { get { return player.clip; } }
        public float time { get { return player.time; } set { player.time = value; } }
        public float length { get { return player.clip.length; } }
        public float normalizedTime { get { return length == 0 ? 1 : time / length; } set { time = value * length; } }
        public float speed { get; set; } = 1f;
        public bool enabled { get { return player.playing; } set { player.playing = value; } }
    }

    public class Animation : Behaviour, IEngineDriven, System.Collections.IEnumerable
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        public AnimationClip[] clips = new AnimationClip[0];
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public void AddClip(AnimationClip c, string newName)
        {
            if (c.name != newName) c.name = newName;
            clips = clips.Where(x => x.name != newName).Concat(new[] { c }).ToArray();
        }
        AnimationState State(string n)
        {
            if (!states.TryGetValue(n, out AnimationState s))
            {
                AnimationClip c = clips.FirstOrDefault(x => x.name == n) ?? (clip != null && clip.name == n ? clip : null);
                if (c == null) return null;
                s = new AnimationState();
                s.player.clip = c;
                states[n] = s;
            }
            return s;
        }
        public AnimationState this[string n] { get { return State(n); } }
        public bool isPlaying { get { return states.Values.Any(s => s.player.playing); } }
        public bool IsPlaying(string n) { return states.TryGetValue(n, out AnimationState s) && s.player.playing; }
        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string n)
        {
            AnimationState s = State(n);
            if (s == null) return false;
            foreach (AnimationState o in states.Values) o.player.playing = false;
            WrapMode w = s.clip.wrapMode != WrapMode.Default ? s.clip.wrapMode : wrapMode;
            s.player.Start(s.clip, w == WrapMode.Loop);
            return true;
        }
        public void CrossFade(string n) { Play(n); }
        public void Stop() { foreach (AnimationState s in states.Values) s.player.playing = false; }
        public void Stop(string n) { if (states.TryGetValue(n, out AnimationState s)) s.player.playing = false; }
        public void Rewind() { foreach (AnimationState s in states.Values) s.time = 0; }
        public void Rewind(string n) { if (states.TryGetValue(n, out AnimationState s)) s.time = 0; }
        public void Sample() { }
        public System.Collections.IEnumerator GetEnumerator() { return clips.Select(c => State(c.name)).ToList().GetEnumerator(); }

        void IEngineDriven.Lifecycle(string name)
        {
            if (name == "OnEnable" && playAutomatically && clip != null && !isPlaying && states.Count == 0) Play();
            if (name == "Tick")
                foreach (AnimationState s in states.Values.ToList()) s.player.Advance(Time.deltaTime * s.speed, gameObject);
        }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool IsName(string n) { return stateName == n; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>The state machine an Animator runs: states that play clips, and transitions on parameters
    /// (a null `from` is any state; a null parameter moves on when the state's clip ends).</summary>
    public class RuntimeAnimatorController : Object
    {
        internal sealed class State { public string name; public AnimationClip clip; public bool loop; public StateMachineBehaviour[] behaviours; }
        internal sealed class Transition { public string from, to, parameter; public object value; }
        internal readonly List<State> states = new List<State>();
        internal readonly List<Transition> transitions = new List<Transition>();

        public AnimationClip[] animationClips { get { return states.Where(s => s.clip != null).Select(s => s.clip).ToArray(); } }

        public void AddState(string name, AnimationClip clip, bool loop, params StateMachineBehaviour[] behaviours)
        {
            states.Add(new State { name = name, clip = clip, loop = loop, behaviours = behaviours });
        }
        public void AddTransition(string from, string to, string parameter, object value)
        {
            transitions.Add(new Transition { from = from, to = to, parameter = parameter, value = value });
        }
    }

    public class Animator : Behaviour, IEngineDriven
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly HashSet<string> triggers = new HashSet<string>();
        readonly ClipPlayer player = new ClipPlayer();
        RuntimeAnimatorController.State current;

        public void SetTrigger(string n) { triggers.Add(n); }
        public void ResetTrigger(string n) { triggers.Remove(n); }
        public void SetBool(string n, bool v) { parameters[n] = v; }
        public void SetInteger(string n, int v) { parameters[n] = v; }
        public void SetFloat(string n, float v) { parameters[n] = v; }
        public bool GetBool(string n) { return parameters.TryGetValue(n, out object v) && v is bool b && b; }
        public int GetInteger(string n) { return parameters.TryGetValue(n, out object v) && v is int i ? i : 0; }
        public float GetFloat(string n) { return parameters.TryGetValue(n, out object v) && v is float f ? f : 0f; }

        public void Play(string stateName) { Play(stateName, 0, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            RuntimeAnimatorController.State s = runtimeAnimatorController?.states.FirstOrDefault(x => x.name == stateName);
            if (s == null) { Debug.LogWarning("Animator.Play: no state " + stateName); return; }
            Enter(s);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            float len = player.clip == null ? 0 : player.clip.length;
            return new AnimatorStateInfo { stateName = current?.name, length = len, normalizedTime = len == 0 ? 1 : player.time / len };
        }

        void Enter(RuntimeAnimatorController.State s)
        {
            if (current != null) foreach (var b in current.behaviours) b.OnStateExit(this, GetCurrentAnimatorStateInfo(0), 0);
            current = s;
            player.Start(s.clip, s.loop);
            if (s.clip == null) player.playing = false;
            foreach (var b in s.behaviours) b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
        }

        bool Holds(RuntimeAnimatorController.Transition t)
        {
            if (t.from != null && (current == null || current.name != t.from)) return false;
            if (t.parameter == null) return current != null && t.from != null && !player.playing;
            if (triggers.Contains(t.parameter)) return true;
            return parameters.TryGetValue(t.parameter, out object v) && Equals(v, t.value);
        }

        void IEngineDriven.Lifecycle(string name)
        {
            if (runtimeAnimatorController == null) return;
            if (name == "OnEnable" && current == null && runtimeAnimatorController.states.Count > 0) Enter(runtimeAnimatorController.states[0]);
            if (name != "Tick") return;
            player.Advance(Time.deltaTime * speed, gameObject);
            if (current != null) foreach (var b in current.behaviours) b.OnStateUpdate(this, GetCurrentAnimatorStateInfo(0), 0);
            RuntimeAnimatorController.Transition t = runtimeAnimatorController.transitions.FirstOrDefault(Holds);
            if (t == null) return;
            if (t.parameter != null) triggers.Remove(t.parameter);
            Enter(runtimeAnimatorController.states.First(s => s.name == t.to));
        }
    }
}
