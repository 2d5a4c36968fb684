// Stand-in for the Unity engine (Physics2D module): Physics2D queries (Raycast, OverlapPoint,
// OverlapPointAll with layer masks; triggers are hit, and a ray that starts inside a collider hits
// it at once, as Unity's defaults have it), RaycastHit2D, and the fixed-step simulation: bodies move
// under velocity and gravity, a dynamic body stops on the first solid collider it runs into
// (OnCollisionEnter2D), and OnTriggerEnter2D/OnTriggerExit2D go between overlapping colliders when
// one of them is a trigger and one side has a Rigidbody2D.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class Physics2D
    {
        private const int IgnoreRaycastLayer = 1 << 2;
        private const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        private static readonly Vector2 Gravity = new Vector2(0f, -9.81f);

        /// <summary>A contact lasts while the two shapes are this close.</summary>
        private const float ContactSkin = 0.01f;

        /// <summary>The longest move tested at once, so a fast body does not pass through a thin edge.</summary>
        private const float SubStep = 0.02f;

        internal static readonly List<Collider2D> Colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> Bodies = new List<Rigidbody2D>();
        private static readonly HashSet<(Collider2D, Collider2D)> Triggers = new HashSet<(Collider2D, Collider2D)>();
        private static readonly HashSet<(Collider2D, Collider2D)> Contacts = new HashSet<(Collider2D, Collider2D)>();

        static Physics2D()
        {
            Engine.FixedStep += Step;
            Engine.Resetting += () =>
            {
                Colliders.Clear();
                Bodies.Clear();
                Triggers.Clear();
                Contacts.Clear();
            };
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers)
        {
            var hit = new RaycastHit2D();
            var dir = direction.normalized;
            float best = float.PositiveInfinity;
            foreach (var c in Queried(layerMask))
            {
                if (!c.WorldShape().Raycast(origin, dir, distance, out float d) || d >= best) continue;
                best = d;
                hit = new RaycastHit2D { collider = c, point = origin + dir * d };
            }
            return hit;
        }

        /// <summary>The collider at the point; of several, the one with the lowest z, as in Unity.</summary>
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) =>
            OverlapPointAll(point, layerMask).FirstOrDefault();

        /// <summary>All colliders at the point, sorted by z, lowest first.</summary>
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers) =>
            Queried(layerMask).Where(c => c.WorldShape().Contains(point)).OrderBy(c => c.transform.position.z).ToArray();

        private static IEnumerable<Collider2D> Queried(int layerMask) =>
            Colliders.ToArray().Where(c => c.Live && (layerMask & (1 << c.gameObject.layer)) != 0);

        /// <summary>
        /// The collider that OnMouse* messages go to at a world point: among live colliders holding
        /// the point (Ignore Raycast excepted), the one drawn on top: by its renderer's (or its
        /// nearest parent's) sorting layer, then sorting order, then the latest in hierarchy order.
        /// </summary>
        internal static Collider2D MouseTarget(Vector2 worldPoint)
        {
            var hits = Queried(DefaultRaycastLayers).Where(c => c.WorldShape().Contains(worldPoint)).ToList();
            if (hits.Count < 2) return hits.FirstOrDefault();
            var order = new Dictionary<GameObject, int>();
            foreach (var go in Engine.AllGameObjects()) order[go] = order.Count;
            return hits.Select(c => (c, r: c.GetComponentInParent<Renderer>(true)))
                .OrderBy(h => h.r == null ? 0 : SortingLayer.GetLayerValueFromID(h.r.sortingLayerID))
                .ThenBy(h => h.r == null ? 0 : h.r.sortingOrder)
                .ThenBy(h => order.TryGetValue(h.c.gameObject, out int i) ? i : -1)
                .Last().c;
        }

        /// <summary>The live colliders that move with the body (optionally only the solid ones).</summary>
        internal static List<Collider2D> BodyColliders(Rigidbody2D body, bool solidOnly) =>
            Colliders.Where(c => c.Live && (!solidOnly || !c.isTrigger) && c.Body == body).ToList();

        private static (Collider2D, Collider2D) Key(Collider2D a, Collider2D b) =>
            a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);

        /// <summary>One physics step: move the bodies, then send collision and trigger messages.</summary>
        private static void Step()
        {
            Colliders.RemoveAll(c => c.isDestroyed);
            Bodies.RemoveAll(b => b.isDestroyed);
            float dt = Time.fixedDeltaTime;
            var entered = new List<(Collider2D, Collider2D)>();
            // The live solid colliders and their bodies, taken once: no script runs while bodies move.
            List<(Collider2D c, Rigidbody2D body)> solids = null;
            foreach (var body in Bodies.ToArray())
            {
                if (!body.simulated || !body.gameObject.activeInHierarchy) continue;
                if (body.bodyType == RigidbodyType2D.Dynamic)
                    body.linearVelocity += (Gravity * body.gravityScale + body.pendingForce) * dt;
                body.pendingForce = Vector2.zero;
                if (body.angularVelocity != 0f) body.transform.Rotate(0f, 0f, body.angularVelocity * dt);
                var delta = body.linearVelocity * dt;
                if (delta.sqrMagnitude == 0f) continue;
                if (body.bodyType == RigidbodyType2D.Kinematic) body.transform.position += (Vector3)delta;
                else Move(body, delta, entered, solids ??= Colliders.Where(c => c.Live && !c.isTrigger).Select(c => (c, c.Body)).ToList());
            }

            Contacts.RemoveWhere(p => !p.Item1.Live || !p.Item2.Live ||
                                      Shape2D.Distance(p.Item1.WorldShape(), p.Item2.WorldShape()) > ContactSkin);
            foreach (var (a, b) in entered)
            {
                Send(a, "OnCollisionEnter2D", new Collision2D(b));
                Send(b, "OnCollisionEnter2D", new Collision2D(a));
            }
            UpdateTriggers();
        }

        /// <summary>Moves a dynamic body by delta, stopping it where it first touches a solid collider.</summary>
        private static void Move(Rigidbody2D body, Vector2 delta, List<(Collider2D, Collider2D)> entered,
            List<(Collider2D c, Rigidbody2D body)> solids)
        {
            var own = solids.Where(s => s.body == body).Select(s => s.c).ToList();
            var t = body.transform;
            Vector3 start = t.position;
            if (own.Count == 0)
            {
                t.position = start + (Vector3)delta;
                return;
            }
            // Colliders the body already overlaps do not stop it (it can move out of them), nor can
            // those whose bounds lie off its path (the box its own bounds sweep over, with a skin).
            var shapes = own.Select(c => c.WorldShape()).ToList();
            var skin = Vector2.one * ContactSkin;
            var path = Shape2D.Polygon(shapes.SelectMany(s =>
            {
                s.GetBounds(out var min, out var max);
                return new[] { min - skin, max + skin, min + delta - skin, max + delta + skin };
            }).ToArray(), true);
            var others = solids.Where(o => o.body != body && !o.c.WorldShape().BoundsApart(path)).Select(o => o.c)
                .Where(c => { var s = c.WorldShape(); return shapes.All(o => Shape2D.Distance(o, s) > 0f); })
                .ToList();

            List<Collider2D> HitsAt(float f)
            {
                t.position = start + (Vector3)(delta * f);
                var mine = own.Select(c => c.WorldShape()).ToList();
                return others.Where(c => { var s = c.WorldShape(); return mine.Any(o => Shape2D.Distance(o, s) <= 0f); }).ToList();
            }

            int n = Math.Max(1, Math.Min(500, (int)Math.Ceiling(delta.magnitude / SubStep)));
            for (int i = 1; i <= n; i++)
            {
                float hi = (float)i / n;
                var hits = HitsAt(hi);
                if (hits.Count == 0) continue;
                float lo = (float)(i - 1) / n;
                for (int k = 0; k < 12; k++)
                {
                    float mid = (lo + hi) / 2f;
                    var h = HitsAt(mid);
                    if (h.Count == 0) lo = mid;
                    else
                    {
                        hi = mid;
                        hits = h;
                    }
                }
                t.position = start + (Vector3)(delta * lo);
                body.linearVelocity = Vector2.zero;
                body.angularVelocity = 0f;
                foreach (var other in hits)
                    foreach (var mine in own)
                    {
                        if (Shape2D.Distance(mine.WorldShape(), other.WorldShape()) > ContactSkin) continue;
                        if (Contacts.Add(Key(mine, other))) entered.Add((mine, other));
                    }
                return;
            }
        }

        private static void UpdateTriggers()
        {
            // Each pair needs a body on one side: with none awake, no pair touches now.
            bool awake = Bodies.Any(b => !b.isDestroyed && b.simulated && b.gameObject.activeInHierarchy);
            var live = Colliders.Where(c => awake && c.Live).Select(c =>
            {
                var body = c.Body;
                return (c, body: (object)body, moving: body != null, trigger: c.isTrigger);
            }).ToList();
            var shapes = new (Shape2D shape, Vector2 min, Vector2 max)[live.Count];

            (Shape2D shape, Vector2 min, Vector2 max) ShapeOf(int k)
            {
                if (shapes[k].shape == null)
                {
                    var shape = live[k].c.WorldShape();
                    shape.GetBounds(out var min, out var max);
                    shapes[k] = (shape, min, max);
                }
                return shapes[k];
            }

            var now = new HashSet<(Collider2D, Collider2D)>();
            // Each pair needs a body on one side: pair every moving collider with the rest.
            for (int i = 0; i < live.Count; i++)
            {
                var a = live[i];
                if (!a.moving) continue;
                for (int j = 0; j < live.Count; j++)
                {
                    var b = live[j];
                    if ((j < i && b.moving) || (!a.trigger && !b.trigger) || ReferenceEquals(a.body, b.body)) continue;
                    var sa = ShapeOf(i);
                    var sb = ShapeOf(j);
                    if (sa.max.x < sb.min.x || sb.max.x < sa.min.x || sa.max.y < sb.min.y || sb.max.y < sa.min.y) continue;
                    if (Shape2D.Distance(sa.shape, sb.shape) <= 0f) now.Add(Key(a.c, b.c));
                }
            }
            var exited = Triggers.Where(p => !now.Contains(p)).ToList();
            var enteredNow = now.Where(p => !Triggers.Contains(p)).ToList();
            Triggers.Clear();
            Triggers.UnionWith(now);
            foreach (var (a, b) in exited)
            {
                Send(a, "OnTriggerExit2D", b, a.isTrigger);
                Send(b, "OnTriggerExit2D", a, b.isTrigger);
            }
            foreach (var (a, b) in enteredNow)
            {
                Send(a, "OnTriggerEnter2D", b, a.isTrigger);
                Send(b, "OnTriggerEnter2D", a, b.isTrigger);
            }
        }

        /// <summary>
        /// Sends a physics message to the scripts on the collider's object and on its body's object,
        /// as in Unity; a collider that touches a trigger without being one gives it only to its
        /// body (if it has one). Disabled scripts get it too.
        /// </summary>
        private static void Send(Collider2D target, string message, object arg, bool toCollider = true)
        {
            var go = target.gameObject;
            if (target.isDestroyed || go == null || !go.activeInHierarchy) return;
            var body = target.Body;
            if (toCollider || body == null)
                foreach (var mb in go.GetComponents<MonoBehaviour>()) Engine.Call(mb, message, arg);
            if (body != null && (body.gameObject != go || !toCollider))
                foreach (var mb in body.gameObject.GetComponents<MonoBehaviour>()) Engine.Call(mb, message, arg);
        }
    }

    public partial struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }

        /// <summary>True only when the ray hit a collider.</summary>
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }
}
