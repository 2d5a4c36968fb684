// Stand-in for the Unity engine (Physics2D module): Collider2D and the box, edge, polygon and
// circle colliders. Each gives its shape in world space through its Transform (position,
// rotation, scale of the object and its parents). The shape fields are serialized, so
// Instantiate copies them.
using System;

namespace UnityEngine
{
    public abstract partial class Collider2D : Behaviour
    {
        [SerializeField] private bool m_IsTrigger;
        [SerializeField] private Vector2 m_Offset;

        protected Collider2D() => Physics2D.Colliders.Add(this);

        public bool isTrigger
        {
            get => m_IsTrigger;
            set => m_IsTrigger = value;
        }

        public Vector2 offset
        {
            get => m_Offset;
            set => m_Offset = value;
        }

        /// <summary>The Rigidbody2D the collider moves with: on its object or a parent.</summary>
        internal Rigidbody2D Body => FindBody(false, out _);

        /// <summary>Takes part in physics: enabled, on an active object, and its body (if any) simulated.</summary>
        internal bool Live
        {
            get
            {
                if (isDestroyed || !enabled || gameObject == null) return false;
                var body = FindBody(true, out bool active);
                return active && (body == null || body.simulated);
            }
        }

        /// <summary>
        /// One walk up the parents for both GetComponentInParent&lt;Rigidbody2D&gt;(true) and, when
        /// asked, activeInHierarchy (the walk then goes on to the root, or stops at an inactive object).
        /// </summary>
        private Rigidbody2D FindBody(bool checkActive, out bool active)
        {
            Rigidbody2D body = null;
            active = true;
            for (var t = transform; t != null; t = t.parentInternal)
            {
                var go = t.gameObject;
                if (checkActive && !go.activeSelf)
                {
                    active = false;
                    break;
                }
                if ((object)body != null)
                {
                    if (checkActive) continue;
                    break;
                }
                foreach (var c in go.components)
                    if (!c.isDestroyed && c is Rigidbody2D rb)
                    {
                        body = rb;
                        break;
                    }
            }
            return body;
        }

        /// <summary>The world-space box around the shape, at the object's z with no depth.</summary>
        public Bounds bounds
        {
            get
            {
                WorldShape().GetBounds(out var min, out var max);
                return new Bounds(new Vector3((min.x + max.x) / 2f, (min.y + max.y) / 2f, transform.position.z),
                    new Vector3(max.x - min.x, max.y - min.y, 0f));
            }
        }

        /// <summary>
        /// Where a click on the collider lands: the centre of its world-space bounds, or, when that
        /// lies outside the shape (a concave outline), the first point of a grid over the bounds inside it.
        /// </summary>
        internal Vector2 WorldCenter
        {
            get
            {
                var shape = WorldShape();
                shape.GetBounds(out var min, out var max);
                var center = (min + max) / 2f;
                if (shape.Contains(center)) return center;
                for (int i = 1; i < 8; i++)
                    for (int j = 1; j < 8; j++)
                    {
                        var p = new Vector2(min.x + (max.x - min.x) * i / 8f, min.y + (max.y - min.y) * j / 8f);
                        if (shape.Contains(p)) return p;
                    }
                return center;
            }
        }

        private Shape2D _shape;
        private long _shapeStamp;
        private Vector2 _shapeOffset, _shapeSize;
        private Vector2[] _shapePoints;

        /// <summary>
        /// The shape in world space. It is kept until a transform on the way to the root or a field of
        /// the shape changes, so static colliders are not rebuilt at every physics step and query.
        /// </summary>
        internal Shape2D WorldShape()
        {
            long stamp = transform.WorldStamp;
            var (size, points) = ShapeFields;
            if (_shape == null || stamp != _shapeStamp || points != _shapePoints || size.x != _shapeSize.x ||
                size.y != _shapeSize.y || m_Offset.x != _shapeOffset.x || m_Offset.y != _shapeOffset.y)
            {
                _shape = BuildShape();
                (_shapeStamp, _shapeOffset, _shapeSize, _shapePoints) = (stamp, m_Offset, size, points);
            }
            return _shape;
        }

        /// <summary>The shape's own fields (a size or radius, or the points), which the cached shape was built from.</summary>
        private protected abstract (Vector2 size, Vector2[] points) ShapeFields { get; }

        private protected abstract Shape2D BuildShape();

        protected Vector2 ToWorld(Vector2 local)
        {
            var p = transform.TransformPoint(new Vector3(local.x + m_Offset.x, local.y + m_Offset.y, 0f));
            return new Vector2(p.x, p.y);
        }

        protected Vector2[] ToWorld(Vector2[] local) => Array.ConvertAll(local, ToWorld);
    }

    public partial class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = Vector2.one;

        public Vector2 size
        {
            get => m_Size;
            set => m_Size = value;
        }

        private protected override (Vector2 size, Vector2[] points) ShapeFields => (m_Size, null);

        private protected override Shape2D BuildShape()
        {
            float x = m_Size.x / 2f, y = m_Size.y / 2f;
            return Shape2D.Polygon(ToWorld(new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) }), true);
        }
    }

    public partial class EdgeCollider2D : Collider2D
    {
        [SerializeField] private Vector2[] m_Points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        /// <summary>The chain's points in local space; get returns a copy, as Unity's does.</summary>
        public Vector2[] points
        {
            get => (Vector2[])m_Points.Clone();
            set => m_Points = (Vector2[])value.Clone();
        }

        private protected override (Vector2 size, Vector2[] points) ShapeFields => (Vector2.zero, m_Points);

        private protected override Shape2D BuildShape() => Shape2D.Polygon(ToWorld(m_Points), false);
    }

    public partial class PolygonCollider2D : Collider2D
    {
        [SerializeField] private Vector2[] m_Points =
            { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        /// <summary>The outline's points in local space; get returns a copy, as Unity's does.</summary>
        public Vector2[] points
        {
            get => (Vector2[])m_Points.Clone();
            set => m_Points = (Vector2[])value.Clone();
        }

        private protected override (Vector2 size, Vector2[] points) ShapeFields => (Vector2.zero, m_Points);

        private protected override Shape2D BuildShape() => Shape2D.Polygon(ToWorld(m_Points), true);
    }

    public partial class CircleCollider2D : Collider2D
    {
        [SerializeField] private float m_Radius = 0.5f;

        public float radius
        {
            get => m_Radius;
            set => m_Radius = value;
        }

        private protected override (Vector2 size, Vector2[] points) ShapeFields => (new Vector2(m_Radius, 0f), null);

        private protected override Shape2D BuildShape()
        {
            var s = transform.lossyScale;
            return Shape2D.Circle(ToWorld(Vector2.zero), m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
        }
    }
}
