// Stand-in for UnityEngine (Unity's engine API): coroutines and yield instructions.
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

    // Waits until isDone; web requests derive from it.
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Only isDone is here; Unity's AsyncOperation also has progress, priority,
        /// allowSceneActivation and a completed event.
        /// </summary>
        public bool isDone { get; internal set; }
    }

    // Polled once a frame while keepWaiting is true.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float end;
        public WaitForSecondsRealtime(float time) { end = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < end - 1e-5f;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, endOfFrame;
        internal int resumeFrame;
        internal double resumeTime;
        internal object waitingOn;
    }

    public static partial class Host
    {
        static readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.owner == (object)owner && !c.done && which(c)) c.done = true;
            coroutines.RemoveAll(c => c.done);
        }

        // Runs the coroutine until its next yield and records what it waits for.
        static void Advance(Coroutine c)
        {
            c.endOfFrame = false;
            c.waitingOn = null;
            c.resumeTime = 0;
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    c.done = true;
                    Debug.LogException(e, c.owner);
                    break;
                }
                if (c.done) break;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                object y = top.Current;
                c.resumeFrame = Time.frameCount + 1;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                if (y is WaitForSeconds w) c.resumeTime = Time.timeValue + w.seconds;
                else if (y is WaitForEndOfFrame) c.endOfFrame = true;
                else if (y is Coroutine || y is AsyncOperation) c.waitingOn = y;
                return;
            }
            coroutines.Remove(c);
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (c.endOfFrame != endOfFrame) continue;
                bool ready = endOfFrame
                    || (c.waitingOn is Coroutine other ? other.done
                    : c.waitingOn is AsyncOperation op ? op.isDone
                    : Time.frameCount >= c.resumeFrame && Time.timeValue >= c.resumeTime - 1e-5);
                if (ready) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }
    }
}
