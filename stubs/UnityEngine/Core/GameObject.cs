// Stand-in for the Unity engine (UnityEngine.CoreModule): GameObject, its components and its
// active state. Awake/OnEnable run when an object first becomes active in the hierarchy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool _activeSelf = true;
        private Transform _transform;

        public GameObject(string name)
        {
            this.name = name;
            _transform = new Transform();
            AttachComponent(_transform);
            Engine.AddRoot(this);
        }

        /// <summary>Used by the cloner: a bare object whose transform is set afterwards.</summary>
        internal GameObject(string name, Transform transform, bool active)
        {
            this.name = name;
            _activeSelf = active;
            _transform = transform;
            AttachComponent(transform);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is kept as the layer here, while Unity accepts only 0 to 31 and logs an error
        /// for other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string can be set as a tag in this stub, unlike Unity, which throws for a tag that
        /// is not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (isDestroyed) return false;
                for (var t = _transform; t != null; t = t.parentInternal)
                    if (!t.gameObject._activeSelf) return false;
                return true;
            }
        }

        /// <summary>
        /// A tag that is not defined just compares unequal here, where Unity also logs an error.
        /// </summary>
        public bool CompareTag(string value) => tag == value;

        public void SetActive(bool value)
        {
            // A destroyed object silently ignores SetActive here, while Unity throws a
            // MissingReferenceException.
            if (_activeSelf == value || isDestroyed) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            bool now = activeInHierarchy;
            if (was != now) Engine.HierarchyActiveChanged(this, now);
        }

        internal void AttachComponent(Component c)
        {
            c.gameObjectInternal = this;
            components.Add(c);
        }

        internal void ReplaceTransform(Transform t)
        {
            int i = components.IndexOf(_transform);
            t.CopyFrom(_transform);
            components[i] = t;
            t.gameObjectInternal = this;
            _transform.isDestroyed = true;
            _transform = t;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(_transform is RectTransform))
                    ReplaceTransform(new RectTransform());
                return _transform;
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(c);
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            if (activeInHierarchy) Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (!c.isDestroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components)
                if (!c.isDestroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(_transform, includeInactive, list);
            return list.ToArray();
        }

        private static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            var go = t.gameObject;
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go.components)
                if (!c.isDestroyed && c is T x) list.Add(x);
            foreach (var child in t.children)
                Collect(child, includeInactive, list);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = _transform; t != null; t = t.parentInternal)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
    }
}
