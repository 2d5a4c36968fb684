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
        internal Rigidbody2D Body => gameObject.GetComponentInParent<Rigidbody2D>(true);

        /// <summary>Takes part in physics: enabled, on an active object, and its body (if any) simulated.</summary>
        internal bool Live
        {
            get
            {
                if (isDestroyed || !enabled || gameObject == null || !gameObject.activeInHierarchy) return false;
                var body = Body;
                return body == null || body.simulated;
            }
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

        internal abstract Shape2D WorldShape();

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

        internal override Shape2D WorldShape()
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

        internal override Shape2D WorldShape() => Shape2D.Polygon(ToWorld(m_Points), false);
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

        internal override Shape2D WorldShape() => Shape2D.Polygon(ToWorld(m_Points), true);
    }

    public partial class CircleCollider2D : Collider2D
    {
        [SerializeField] private float m_Radius = 0.5f;

        public float radius
        {
            get => m_Radius;
            set => m_Radius = value;
        }

        internal override Shape2D WorldShape()
        {
            var s = transform.lossyScale;
            return Shape2D.Circle(ToWorld(Vector2.zero), m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
        }
    }
}
