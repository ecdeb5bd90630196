// Stand-in for Unity's coroutines and yield instructions: each routine is stepped by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Yielding this gets no special handling: Ready falls to its default case, so the routine
    /// resumes next frame with the other routines after Update, not after a physics step as in
    /// Unity.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Jumps straight from 0 to 1, whereas Unity reports the values in between.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        /// <summary>
        /// Only stored. Engine.Frame marks a queued load done whatever this holds, while Unity
        /// keeps a load at progress 0.9 with isDone false until this is set to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal string methodName;
        internal bool finished;
        object waitingOn;
        float resumeAt;
        int frameYielded;
        internal bool atEndOfFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Runs(IEnumerator routine) { return stack.Contains(routine); }

        internal void Stop()
        {
            finished = true;
            owner.routines.Remove(this);
        }

        // Whether what the routine waits on lets it go on in this part of the frame.
        internal bool Ready(bool endOfFrame)
        {
            if (finished) return false;
            if (atEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount <= frameYielded) return false;
            switch (waitingOn)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= resumeAt;
                case Coroutine c: return c.finished;
                case AsyncOperation op: return op.isDone;
                case WWW www: return www.isDone;
                case IEnumerator e: return !e.MoveNext();
                default: return true;
            }
        }

        internal void Step()
        {
            waitingOn = null;
            atEndOfFrame = false;
            while (!finished)
            {
                if (owner.destroyed || owner.gameObject == null || !owner.gameObject.activeInHierarchy) { Stop(); return; }
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (finished) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
                if (y is WaitForEndOfFrame) atEndOfFrame = true;
                else if (y is WaitForSeconds w) { waitingOn = w; resumeAt = Time.time + w.seconds; }
                else if (y is Coroutine || y is AsyncOperation || y is WWW || y is CustomYieldInstruction) waitingOn = y;
                frameYielded = Time.frameCount;
                Engine.Waiting(this);
                return;
            }
        }
    }
}
