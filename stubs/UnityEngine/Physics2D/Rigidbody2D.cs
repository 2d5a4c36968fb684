// Stand-in for the Unity engine (Physics2D module): Rigidbody2D (body type, velocity, gravity,
// forces, simulated), RigidbodyType2D, ForceMode2D and Collision2D. Physics2D.cs moves the bodies
// each fixed step. Mass is 1, as a new Unity body's is.
using System;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public sealed partial class Rigidbody2D : Component
    {
        [SerializeField] private RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
        [SerializeField] private float m_GravityScale = 1f;
        [SerializeField] private bool m_Simulated = true;

        /// <summary>Force added with ForceMode2D.Force, applied over the next step.</summary>
        internal Vector2 pendingForce;

        public Rigidbody2D() => Physics2D.Bodies.Add(this);

        public RigidbodyType2D bodyType
        {
            get => m_BodyType;
            set => m_BodyType = value;
        }

        public float gravityScale
        {
            get => m_GravityScale;
            set => m_GravityScale = value;
        }

        /// <summary>A body that is not simulated neither moves nor touches anything, nor do its colliders.</summary>
        public bool simulated
        {
            get => m_Simulated;
            set => m_Simulated = value;
        }

        public Vector2 linearVelocity { get; set; }

        /// <summary>Degrees per second about z.</summary>
        public float angularVelocity { get; set; }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) linearVelocity += force;
            else pendingForce += force;
        }

        public void AddForceX(float force, ForceMode2D mode = ForceMode2D.Force) => AddForce(new Vector2(force, 0f), mode);

        public void AddForceY(float force, ForceMode2D mode = ForceMode2D.Force) => AddForce(new Vector2(0f, force), mode);

        /// <summary>Only ForceMode2D.Impulse is called: the angular velocity changes at once.</summary>
        public void AddTorque(float torque, ForceMode2D mode)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic) return;
            angularVelocity += torque / Inertia() * (180f / (float)Math.PI);
        }

        /// <summary>Rotational inertia of a unit mass spread over the body's collider bounds.</summary>
        internal float Inertia()
        {
            float inertia = 0f;
            foreach (var c in Physics2D.BodyColliders(this, false))
            {
                c.WorldShape().GetBounds(out var min, out var max);
                var size = max - min;
                inertia = Math.Max(inertia, (size.x * size.x + size.y * size.y) / 12f);
            }
            return inertia > 1e-4f ? inertia : 1f;
        }
    }

    /// <summary>What OnCollisionEnter2D receives: the other side of the contact.</summary>
    public partial class Collision2D
    {
        internal Collision2D(Collider2D collider) => this.collider = collider;

        public Collider2D collider { get; }
        public GameObject gameObject => collider.gameObject;
    }
}
