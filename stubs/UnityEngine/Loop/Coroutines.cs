// Stand-in for the Unity engine (UnityEngine.CoreModule): coroutines and Invoke on MonoBehaviour.
// A coroutine runs at once up to its first yield, then resumes after Update: `null` on the next
// frame, WaitForSeconds after that much game time, a Coroutine when it has finished, an
// IEnumerator as a nested step. Coroutines stop when their GameObject goes inactive or is
// destroyed (not when the script is disabled); an Invoke still fires on an inactive object.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly Stack<IEnumerator> nested = new Stack<IEnumerator>();
        internal bool done;
        internal int resumeFrame;
        internal float resumeTime;
        internal Coroutine waitingFor;
        internal Coroutine waiter;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            nested.Push(routine);
        }
    }

    public partial class MonoBehaviour
    {
        internal List<Coroutine> coroutines;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            (coroutines ?? (coroutines = new List<Coroutine>())).Add(c);
            Coroutines.Start(c);
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (coroutines == null) return;
            foreach (var c in coroutines.ToArray())
                if (c.routine == routine) Coroutines.Stop(c);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) Coroutines.Stop(routine);
        }

        public void StopAllCoroutines()
        {
            if (coroutines == null) return;
            foreach (var c in coroutines.ToArray()) Coroutines.Stop(c);
        }

        /// <summary>Calls the method by name after time seconds of game time.</summary>
        public void Invoke(string methodName, float time) => Coroutines.Invoke(this, methodName, time);

        /// <summary>Its GameObject became inactive or it is being destroyed: its coroutines stop.</summary>
        internal virtual void OnDeactivated() => StopAllCoroutines();
    }

    /// <summary>Runs the coroutines and invokes of all scripts after Update.</summary>
    internal static class Coroutines
    {
        private const float Epsilon = 1e-4f;
        private static readonly List<Coroutine> Running = new List<Coroutine>();
        private static readonly List<(MonoBehaviour target, string method, float time)> Invokes =
            new List<(MonoBehaviour, string, float)>();
        private static readonly Predicate<Coroutine> IsDone = c => c.done;

        static Coroutines()
        {
            Engine.AfterUpdate += RunPass;
            Engine.Resetting += () =>
            {
                Running.Clear();
                Invokes.Clear();
            };
        }

        internal static void Start(Coroutine c)
        {
            Running.Add(c);
            Step(c);
        }

        internal static void Invoke(MonoBehaviour target, string method, float time) =>
            Invokes.Add((target, method, Time.time + Math.Max(0f, time)));

        internal static void Stop(Coroutine c)
        {
            c.done = true;
            c.owner.coroutines?.Remove(c);
        }

        private static void RunPass()
        {
            for (int i = 0; i < Invokes.Count; i++)
            {
                var (target, method, time) = Invokes[i];
                if (time > Time.time + Epsilon) continue;
                Invokes.RemoveAt(i--);
                if (!target.isDestroyed) Engine.Call(target, method);
            }

            int frame = Time.frameCount;
            for (int i = 0; i < Running.Count; i++)
            {
                var c = Running[i];
                if (c.done || c.waitingFor != null || c.resumeFrame > frame || c.resumeTime > Time.time + Epsilon) continue;
                Step(c);
            }
            Running.RemoveAll(IsDone);
        }

        /// <summary>Resumes the coroutine up to its next yield.</summary>
        private static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.owner.isDestroyed)
                {
                    Stop(c);
                    return;
                }
                var e = c.nested.Peek();
                bool moved;
                try
                {
                    moved = e.MoveNext();
                }
                catch (Exception ex)
                {
                    Engine.LogError(ex);
                    Finish(c);
                    return;
                }
                if (c.done) return;
                if (!moved)
                {
                    c.nested.Pop();
                    if (c.nested.Count == 0)
                    {
                        Finish(c);
                        return;
                    }
                    continue;
                }
                switch (e.Current)
                {
                    case WaitForSeconds wait:
                        c.resumeFrame = Time.frameCount + 1;
                        c.resumeTime = Time.time + wait.seconds;
                        return;
                    case Coroutine child:
                        if (child.done) continue;
                        child.waiter = c;
                        c.waitingFor = child;
                        return;
                    case IEnumerator inner:
                        c.nested.Push(inner);
                        continue;
                    // Any other yielded value, including any other YieldInstruction, resumes after
                    // the next frame's Update, as null does; Unity gives its own yield
                    // instructions, such as WaitForEndOfFrame and WaitForFixedUpdate, their own
                    // resume points.
                    default:
                        c.resumeFrame = Time.frameCount + 1;
                        c.resumeTime = 0f;
                        return;
                }
            }
        }

        private static void Finish(Coroutine c)
        {
            Stop(c);
            var parent = c.waiter;
            if (parent == null || parent.done) return;
            parent.waitingFor = null;
            Step(parent);
        }
    }
}
