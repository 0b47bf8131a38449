// Stand-in for UnityEngine.Coroutine and the yield instructions (Unity engine): routines resumed by the player loop.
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

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public bool isDone { get { return done; } }
        /// <summary>
        /// Progress is only ever 0 or 1 in this stub, while Unity reports values in between as the
        /// operation advances.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }
        internal void Complete() { done = true; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        internal MonoBehaviour owner;
        internal bool done;
        IEnumerator routine;
        object wait;
        int waitFrame;
        double resumeAt;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            running.Add(c);
            c.Advance();
            return c;
        }

        // Resumes every routine whose wait is over; endOfFrame = the pass after LateUpdate (WaitForEndOfFrame only).
        internal static void Tick(bool endOfFrame)
        {
            foreach (var c in running.ToArray()) if (c.Ready(endOfFrame)) c.Advance();
            running.RemoveAll(c => c.done);
        }

        bool Ready(bool endOfFrame)
        {
            if (done) return false;
            if (owner.destroyed || !owner.go.activeInHierarchy) { done = true; return false; }
            if (wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (wait is Coroutine c) return c.done;
            if (wait is AsyncOperation a) return a.isDone;
            if (wait is WaitForSeconds) return Time.timeAsDouble >= resumeAt - 1e-6;
            return Time.frameCount > waitFrame;
        }

        void Advance()
        {
            while (true)
            {
                try
                {
                    if (!routine.MoveNext()) { Finish(); return; }
                }
                catch (Exception e)
                {
                    Debug.LogException(e, owner);
                    Finish();
                    return;
                }
                wait = routine.Current;
                waitFrame = Time.frameCount;
                if (wait is WaitForSeconds w) resumeAt = Time.timeAsDouble + w.seconds;
                else if (wait is IEnumerator nested) wait = Start(owner, nested);
                if (!(wait is Coroutine c && c.done)) return;
            }
        }

        // A routine waiting on this one goes on in the same frame, as in Unity.
        void Finish()
        {
            done = true;
            foreach (var w in running.ToArray())
                if (w.wait == this && !w.done)
                {
                    if (w.owner.destroyed || !w.owner.go.activeInHierarchy) w.done = true;
                    else w.Advance();
                }
        }
    }
}
