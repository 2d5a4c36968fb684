// Stand-in for the Unity engine: the runtime behind the object model. It keeps the scene's root
// objects, runs the script lifecycle (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate,
// OnDisable, OnDestroy) in Unity's order, and runs one frame at a time.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<Transform> RootTransforms = new List<Transform>();
        private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> PendingStart = new List<MonoBehaviour>();
        private static readonly List<(Object obj, float time)> PendingDestroy = new List<(Object, float)>();

        private static readonly Dictionary<(Type, string), MethodInfo> MessageCache =
            new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Physics step, run after every FixedUpdate pass.</summary>
        internal static event Action FixedStep;

        /// <summary>Input events (mouse messages, pointer handlers), run before Update.</summary>
        internal static event Action BeforeUpdate;

        /// <summary>Coroutines, invokes, animators, audio: run after Update, before LateUpdate.</summary>
        internal static event Action AfterUpdate;

        /// <summary>Run after LateUpdate and the destroys of the frame.</summary>
        internal static event Action EndOfFrame;

        /// <summary>Clears the static state of a subsystem when the engine is reset.</summary>
        internal static event Action Resetting;

        internal static void AddRoot(GameObject go)
        {
            if (!RootTransforms.Contains(go.transform)) RootTransforms.Add(go.transform);
        }

        internal static void RemoveRoot(GameObject go) => RootTransforms.Remove(go.transform);

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            var stack = new Stack<Transform>();
            for (int i = RootTransforms.Count - 1; i >= 0; i--) stack.Push(RootTransforms[i]);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                if (t.isDestroyed) continue;
                yield return t.gameObject;
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
        }

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (MessageCache.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                               BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethod)
                    {
                        found = m;
                        break;
                    }
                }
            }
            MessageCache[(type, name)] = found;
            return found;
        }

        /// <summary>Calls a script message; an exception is logged and the frame goes on, as in Unity.</summary>
        internal static object Call(Component target, string message, params object[] args)
        {
            var m = FindMessage(target.GetType(), message);
            if (m == null) return null;
            try
            {
                var ps = m.GetParameters();
                object[] callArgs = ps.Length == 0 ? null : ps.Length == args.Length ? args : new object[ps.Length];
                return m.Invoke(target, callArgs);
            }
            catch (TargetInvocationException e)
            {
                LogError(e.InnerException);
            }
            return null;
        }

        /// <summary>An error thrown by a script during the lifecycle, logged as Unity logs it.</summary>
        internal static void LogError(Exception e) => Debug.LogException(e);

        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                LogError(e);
            }
        }

        private static Action Bind(MonoBehaviour mb, string message)
        {
            var m = FindMessage(mb.GetType(), message);
            return m == null || m.GetParameters().Length != 0 ? null : (Action)Delegate.CreateDelegate(typeof(Action), mb, m);
        }

        /// <summary>Brings a component to life: Awake, then OnEnable, then Start is queued.</summary>
        private static void Awaken(Component c)
        {
            if (c.isDestroyed || c.awoken) return;
            c.awoken = true;
            if (c is MonoBehaviour mb)
            {
                mb.updateCall = Bind(mb, "Update");
                mb.fixedUpdateCall = Bind(mb, "FixedUpdate");
                mb.lateUpdateCall = Bind(mb, "LateUpdate");
                Behaviours.Add(mb);
                Call(mb, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.isDestroyed && c.gameObject.activeInHierarchy) Enable(b);
        }

        private static void Enable(Behaviour b)
        {
            if (b.enabledCalled) return;
            b.enabledCalled = true;
            if (b is MonoBehaviour mb)
            {
                Call(mb, "OnEnable");
                if (!mb.started && !PendingStart.Contains(mb)) PendingStart.Add(mb);
            }
            else b.OnEnabledChanged(true);
        }

        private static void Disable(Behaviour b)
        {
            if (!b.enabledCalled) return;
            b.enabledCalled = false;
            if (b is MonoBehaviour mb) Call(mb, "OnDisable");
            else b.OnEnabledChanged(false);
        }

        internal static void ComponentAdded(Component c) => Awaken(c);

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.awoken || b.isDestroyed || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Enable(b);
            else Disable(b);
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            if (active) Activate(go.transform);
            else Deactivate(go.transform);
        }

        private static void Activate(Transform t)
        {
            var go = t.gameObject;
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
            {
                if (c.isDestroyed || !go.activeInHierarchy) continue;
                if (!c.awoken) Awaken(c);
                else if (c is Behaviour b && b.enabled) Enable(b);
            }
            foreach (var child in t.children.ToArray())
                if (child.gameObject.activeSelf) Activate(child);
        }

        private static void Deactivate(Transform t)
        {
            var go = t.gameObject;
            foreach (var c in go.components.ToArray())
            {
                if (c is Behaviour b) Disable(b);
                if (c is MonoBehaviour mb) mb.OnDeactivated();
            }
            foreach (var child in t.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child);
        }

        internal static void ScheduleDestroy(Object obj, float delay) =>
            PendingDestroy.Add((obj, delay > 0f ? Time.time + delay : float.NegativeInfinity));

        internal static void DestroyNow(Object obj)
        {
            if (obj.isDestroyed) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy) Deactivate(go.transform);
                    DestroyTree(go.transform);
                    if (go.transform.parentInternal != null) go.transform.parentInternal.children.Remove(go.transform);
                    else RemoveRoot(go);
                    break;
                // A Transform passed here destroys its whole GameObject in this stub; Unity
                // refuses to destroy a Transform component and logs an error instead.
                case Transform t:
                    DestroyNow(t.gameObject);
                    break;
                case Component c:
                    if (c is Behaviour b) Disable(b);
                    if (c is MonoBehaviour mb) mb.OnDeactivated();
                    if (c.awoken && c is MonoBehaviour) Call(c, "OnDestroy");
                    c.gameObject.components.Remove(c);
                    c.isDestroyed = true;
                    break;
                default:
                    obj.isDestroyed = true;
                    break;
            }
        }

        private static void DestroyTree(Transform t)
        {
            var go = t.gameObject;
            foreach (var c in go.components.ToArray())
                if (c.awoken && c is MonoBehaviour) Call(c, "OnDestroy");
            foreach (var child in t.children.ToArray()) DestroyTree(child);
            foreach (var c in go.components) c.isDestroyed = true;
            go.isDestroyed = true;
        }

        private static void ProcessDestroys()
        {
            for (int i = 0; i < PendingDestroy.Count; i++)
            {
                var (obj, time) = PendingDestroy[i];
                if (time > Time.time) continue;
                PendingDestroy.RemoveAt(i--);
                DestroyNow(obj);
            }
        }

        private static bool Live(MonoBehaviour mb) => !mb.isDestroyed && mb.enabledCalled;

        private static void RunStarts()
        {
            while (PendingStart.Count > 0)
            {
                var batch = PendingStart.ToArray();
                PendingStart.Clear();
                foreach (var mb in batch)
                {
                    if (mb.started || !Live(mb)) continue;
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
        }

        /// <summary>Game time summed in double, so a long run of frames does not drift.</summary>
        private static double _time, _fixedTime;

        /// <summary>Runs one frame of deltaTime seconds.</summary>
        internal static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            _time += deltaTime;
            Time.time = (float)_time;
            Time.frameCount++;
            Behaviours.RemoveAll(b => b.isDestroyed);

            RunStarts();
            // Catch-up fixed steps are not capped in this stub: with a fixedDeltaTime of 0.02, a
            // 1-second frame runs 50 FixedUpdate passes, while Unity limits the catch-up by
            // Time.maximumDeltaTime.
            while (_fixedTime + Time.fixedDeltaTime <= _time + 1e-5)
            {
                _fixedTime += Time.fixedDeltaTime;
                Time.fixedTime = (float)_fixedTime;
                float frameDelta = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (var mb in Behaviours.ToArray())
                    if (mb.fixedUpdateCall != null && mb.started && Live(mb)) Run(mb.fixedUpdateCall);
                Run(() => FixedStep?.Invoke());
                Time.deltaTime = frameDelta;
                RunStarts();
            }

            Run(() => BeforeUpdate?.Invoke());
            RunStarts();
            foreach (var mb in Behaviours.ToArray())
                if (mb.updateCall != null && mb.started && Live(mb)) Run(mb.updateCall);
            Run(() => AfterUpdate?.Invoke());
            foreach (var mb in Behaviours.ToArray())
                if (mb.lateUpdateCall != null && mb.started && Live(mb)) Run(mb.lateUpdateCall);
            ProcessDestroys();
            Run(() => EndOfFrame?.Invoke());
        }

        /// <summary>Destroys every object and clears all engine state (a new process, for tests).</summary>
        internal static void Reset()
        {
            foreach (var t in RootTransforms.ToArray())
                if (!t.isDestroyed) DestroyNow(t.gameObject);
            RootTransforms.Clear();
            Behaviours.Clear();
            PendingStart.Clear();
            PendingDestroy.Clear();
            Time.time = Time.fixedTime = 0f;
            _time = _fixedTime = 0d;
            Time.frameCount = 0;
            Time.deltaTime = Time.FrameLength;
            Resetting?.Invoke();
        }
    }
}
