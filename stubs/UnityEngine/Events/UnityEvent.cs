// Stand-in for the Unity engine (UnityEngine.Events): UnityAction delegates and UnityEvent with
// runtime listeners. Runtime listeners are not serialized, so Instantiate does not copy them: the
// listener list is a private field, which the cloner leaves to the new event's initializer.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> _calls = new List<Delegate>();

        protected void Add(Delegate call) => _calls.Add(call);

        /// <summary>Removes every registration of the same method on the same target, as Unity does.</summary>
        protected void Remove(Delegate call) =>
            _calls.RemoveAll(d => d.Method == call.Method && ReferenceEquals(d.Target, call.Target));

        public void RemoveAllListeners() => _calls.Clear();

        /// <summary>The listeners of this call; listeners added or removed during it take effect next time.</summary>
        protected Delegate[] Calls() => _calls.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            foreach (UnityAction call in Calls()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls()) call(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in Calls()) call(arg0, arg1);
        }
    }
}
