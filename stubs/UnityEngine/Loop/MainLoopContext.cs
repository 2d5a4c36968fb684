// Stand-in for the Unity engine: the SynchronizationContext of the main thread (Unity's
// UnitySynchronizationContext). `await` continuations posted to it run on the main loop after
// Update. Task.Delay is counted in game time: its timer is held and the delay completes in the
// frame where that much simulated time has passed, as the game would see it in real time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal sealed class MainLoopContext : SynchronizationContext
    {
        internal static readonly MainLoopContext Instance = new MainLoopContext();
        private static readonly Queue<(SendOrPostCallback callback, object state)> Queue =
            new Queue<(SendOrPostCallback, object)>();

        static MainLoopContext()
        {
            Engine.AfterUpdate += RunPass;
            Engine.Resetting += () =>
            {
                lock (Queue) Queue.Clear();
                GameTimeDelays.Clear();
            };
        }

        /// <summary>Makes this the context of the calling (main) thread.</summary>
        internal static void Install()
        {
            if (Current == Instance) return;
            SetSynchronizationContext(Instance);
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (Queue) Queue.Enqueue((d, state));
        }

        public override SynchronizationContext CreateCopy() => this;

        private static void RunPass()
        {
            GameTimeDelays.Complete();
            int count;
            lock (Queue) count = Queue.Count;
            for (int i = 0; i < count; i++)
            {
                (SendOrPostCallback callback, object state) item;
                lock (Queue) item = Queue.Dequeue();
                try
                {
                    item.callback(item.state);
                }
                catch (Exception e)
                {
                    Engine.LogError(e);
                }
            }
        }
    }

    /// <summary>
    /// Task.Delay in game time. Mono runs the delay on a System.Threading.Timer; each frame the
    /// pending delay timers are found, held, and completed once their time of game time is over.
    /// </summary>
    internal static class GameTimeDelays
    {
        private static readonly Type DelayPromise = typeof(Task).GetNestedType("DelayPromise", BindingFlags.NonPublic);
        private static readonly MethodInfo CompleteMethod = DelayPromise?.GetMethod("Complete", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly Type SchedulerType = typeof(Timer).GetNestedType("Scheduler", BindingFlags.NonPublic);
        private static readonly FieldInfo SchedulerInstance = SchedulerType?.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic);
        private static readonly FieldInfo SchedulerList = SchedulerType?.GetField("list", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly FieldInfo TimerState = typeof(Timer).GetField("state", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly FieldInfo TimerDue = typeof(Timer).GetField("due_time_ms", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly bool Supported = CompleteMethod != null && SchedulerInstance != null && SchedulerList != null &&
                                                 TimerState != null && TimerDue != null;

        private static readonly List<(Task task, float due)> Pending = new List<(Task, float)>();
        private static readonly List<Timer> Found = new List<Timer>();

        internal static void Clear() => Pending.Clear();

        internal static void Complete()
        {
            if (!Supported) return;
            Hold();
            for (int i = 0; i < Pending.Count; i++)
            {
                var (task, due) = Pending[i];
                if (!task.IsCompleted && due > Time.time + 1e-4f) continue;
                Pending.RemoveAt(i--);
                if (!task.IsCompleted) CompleteMethod.Invoke(task, null);
            }
        }

        /// <summary>Stops the real timers of new delays and notes when they are due in game time.</summary>
        private static void Hold()
        {
            var scheduler = SchedulerInstance.GetValue(null);
            if (scheduler == null) return;
            var list = (IList)SchedulerList.GetValue(scheduler);
            lock (scheduler)
            {
                if (list.Count == 0) return;
                foreach (Timer timer in list)
                    if (TimerState.GetValue(timer) is Task task && task.GetType() == DelayPromise && !task.IsCompleted && (long)TimerDue.GetValue(timer) > 0)
                        Found.Add(timer);
            }
            foreach (var timer in Found)
            {
                var task = (Task)TimerState.GetValue(timer);
                long dueMs = (long)TimerDue.GetValue(timer);
                timer.Change(Timeout.Infinite, Timeout.Infinite);
                Pending.Add((task, Time.time + dueMs / 1000f));
            }
            Found.Clear();
        }
    }
}
