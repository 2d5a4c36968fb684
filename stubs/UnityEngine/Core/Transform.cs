// Stand-in for the Unity engine (UnityEngine.CoreModule): Transform, the hierarchy of parents and
// children with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        /// <summary>Ticks at every change of a local TRS or parent, so world-space caches can tell when they are stale.</summary>
        private static long _clock;
        private long _stamp;

        internal Transform parentInternal
        {
            get => _parent;
            set { _parent = value; _stamp = ++_clock; }
        }

        /// <summary>The latest change on the way to the root: it grows whenever the world TRS may have changed.</summary>
        internal long WorldStamp
        {
            get
            {
                long stamp = _stamp;
                for (var t = _parent; (object)t != null; t = t._parent)
                    if (t._stamp > stamp) stamp = t._stamp;
                return stamp;
            }
        }

        internal virtual void CopyFrom(Transform other)
        {
            _localPosition = other._localPosition;
            _localRotation = other._localRotation;
            _localScale = other._localScale;
            _stamp = ++_clock;
            parentInternal = other.parentInternal;
            children.AddRange(other.children);
            foreach (var child in children) child.parentInternal = this;
            if (parentInternal != null)
                parentInternal.children[parentInternal.children.IndexOf(other)] = this;
        }

        public Vector3 localPosition
        {
            get => _localPosition;
            set { _localPosition = value; _stamp = ++_clock; }
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set { _localRotation = value; _stamp = ++_clock; }
        }

        public Vector3 localScale
        {
            get => _localScale;
            set { _localScale = value; _stamp = ++_clock; }
        }

        public Vector3 position
        {
            get => parentInternal == null ? _localPosition : parentInternal.TransformPoint(_localPosition);
            set { _localPosition = parentInternal == null ? value : parentInternal.InverseTransformPoint(value); _stamp = ++_clock; }
        }

        public Quaternion rotation
        {
            get => parentInternal == null ? _localRotation : parentInternal.rotation * _localRotation;
            set { _localRotation = parentInternal == null ? value : Quaternion.Inverse(parentInternal.rotation) * value; _stamp = ++_clock; }
        }

        public Vector3 eulerAngles => rotation.eulerAngles;

        public Vector3 lossyScale => parentInternal == null ? _localScale : Vector3.Scale(parentInternal.lossyScale, _localScale);

        public Vector3 up
        {
            get => rotation * Vector3.up;
            set
            {
                // The rotation that turns the up axis onto the value, as Unity's setter does (2D: about z).
                var u = up;
                // Only the x and y of the value count here, and the turn about z is added to the
                // current rotation. Unity's setter sets rotation to
                // Quaternion.FromToRotation(Vector3.up, value), dropping any other tilt. The two
                // give the same result only when the rotation is about z alone and the value lies
                // in the xy plane.
                float angle = (float)(System.Math.Atan2(value.y, value.x) - System.Math.Atan2(u.y, u.x)) * 57.29578f;
                rotation = Quaternion.Euler(0f, 0f, angle) * rotation;
            }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            var local = _localRotation * Vector3.Scale(_localScale, point) + _localPosition;
            return parentInternal == null ? local : parentInternal.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var p = parentInternal == null ? point : parentInternal.InverseTransformPoint(point);
            var unrotated = Quaternion.Inverse(_localRotation) * (p - _localPosition);
            return new Vector3(Div(unrotated.x, _localScale.x), Div(unrotated.y, _localScale.y), Div(unrotated.z, _localScale.z));
        }

        private static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public void Translate(Vector3 translation) => position += rotation * translation;

        public void Rotate(Vector3 eulers) => localRotation = _localRotation * Quaternion.Euler(eulers);

        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));

        public Transform parent => parentInternal;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentInternal) return;
            var go = gameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;

            // Nothing here stops p from being this transform or one of its descendants, which
            // would link the hierarchy into a loop. Unity refuses such a parent and leaves the
            // hierarchy as it was.
            if (parentInternal != null) parentInternal.children.Remove(this);
            else Engine.RemoveRoot(go);
            parentInternal = p;
            if (p != null) p.children.Add(this);
            else Engine.AddRoot(go);

            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }

            bool nowActive = go.activeInHierarchy;
            if (wasActive != nowActive) Engine.HierarchyActiveChanged(go, nowActive);
        }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var child in t.children)
                    if (child.gameObject.name == part) { next = child; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        private List<Transform> Siblings => parentInternal != null ? parentInternal.children : Engine.RootTransforms;

        public void SetSiblingIndex(int index)
        {
            var list = Siblings;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        /// <summary>
        /// This walks a copy of the children taken at the call, so reparenting or removing a child
        /// inside a foreach does not shift the ones still to come. Unity's enumerator reads
        /// GetChild by index as it goes, so there such a change skips or repeats children.
        /// </summary>
        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();
    }

    public partial class RectTransform : Transform
    {
    }
}
