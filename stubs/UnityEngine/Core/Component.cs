// Stand-in for the Unity engine (UnityEngine.CoreModule): Component, Behaviour and MonoBehaviour:
// the owning GameObject, component lookups, the enabled state. The script messages they receive
// (Awake, Start, Update, ...) are found and called by Engine.cs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject gameObjectInternal;

        /// <summary>Awake has run (scripts) or the component has been brought to life.</summary>
        internal bool awoken;

        public GameObject gameObject => gameObjectInternal;
        public Transform transform => gameObjectInternal?.transform;

        public override string name
        {
            get => gameObjectInternal != null ? gameObjectInternal.name : base.name;
            set
            {
                if (gameObjectInternal != null) gameObjectInternal.name = value;
                else base.name = value;
            }
        }

        public bool CompareTag(string value) => gameObject.CompareTag(value);

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => gameObject.GetComponentInParent<T>(includeInactive);

        /// <summary>Fills the list (cleared first) with the active components in this object and its children.</summary>
        public void GetComponentsInChildren<T>(List<T> result)
        {
            result.Clear();
            result.AddRange(gameObject.GetComponentsInChildren<T>());
        }

    }

    public partial class Behaviour : Component
    {
        private bool _enabled = true;

        /// <summary>OnEnable has run and OnDisable has not run since.</summary>
        internal bool enabledCalled;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => _enabled && gameObjectInternal != null && gameObjectInternal.activeInHierarchy;
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>The Update, FixedUpdate and LateUpdate of this script, bound once.</summary>
        internal Action updateCall, fixedUpdateCall, lateUpdateCall;

        public static void print(object message) => Debug.Log(message);
    }
}

namespace UnityEngine
{
    public partial class Component
    {
        /// <summary>What `ls` prints for this component (a text, a toggle, a sprite...), or null.</summary>
        internal virtual string Describe() => null;
    }

    public partial class Behaviour
    {
        /// <summary>Engine-side components (Animator, AudioSource, ...) react to being enabled here.</summary>
        internal virtual void OnEnabledChanged(bool enabled)
        {
        }
    }
}
