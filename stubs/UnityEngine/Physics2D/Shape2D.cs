// Stand-in for the Unity engine (Physics2D module): the geometry behind it. A collider's shape in
// world space is a closed polygon (box, polygon), an open chain of segments (edge) or a circle;
// this file holds containment, distance and ray tests between such shapes.
using System;

namespace UnityEngine
{
    internal sealed class Shape2D
    {
        internal Vector2[] points;
        internal bool closed;
        internal Vector2 center;
        internal float radius = -1f;

        internal bool IsCircle => radius >= 0f;

        internal static Shape2D Polygon(Vector2[] points, bool closed) => new Shape2D { points = points, closed = closed };

        internal static Shape2D Circle(Vector2 center, float radius) => new Shape2D { center = center, radius = radius };

        internal int SegmentCount => points.Length < 2 ? 0 : closed ? points.Length : points.Length - 1;

        internal void Segment(int i, out Vector2 a, out Vector2 b)
        {
            a = points[i];
            b = points[(i + 1) % points.Length];
        }

        internal void GetBounds(out Vector2 min, out Vector2 max)
        {
            if (IsCircle)
            {
                min = new Vector2(center.x - radius, center.y - radius);
                max = new Vector2(center.x + radius, center.y + radius);
                return;
            }
            min = max = points.Length > 0 ? points[0] : Vector2.zero;
            foreach (var p in points)
            {
                min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
                max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
            }
        }

        /// <summary>The two shapes' bounding boxes do not meet (so the shapes do not touch).</summary>
        internal bool BoundsApart(Shape2D other)
        {
            GetBounds(out var min, out var max);
            other.GetBounds(out var oMin, out var oMax);
            return max.x < oMin.x || oMax.x < min.x || max.y < oMin.y || oMax.y < min.y;
        }

        /// <summary>The point lies inside the area (or, for an edge chain, on a segment).</summary>
        internal bool Contains(Vector2 p)
        {
            if (IsCircle) return (p - center).sqrMagnitude <= radius * radius;
            if (!closed || points.Length < 3) return SegmentDistance(p) <= 1e-5f;
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                Vector2 a = points[i], b = points[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return inside || SegmentDistance(p) <= 1e-5f;
        }

        private float SegmentDistance(Vector2 p)
        {
            if (points.Length == 1) return Vector2.Distance(p, points[0]);
            float best = float.PositiveInfinity;
            for (int i = 0; i < SegmentCount; i++)
            {
                Segment(i, out var a, out var b);
                best = Math.Min(best, PointSegment(p, a, b));
            }
            return best;
        }

        /// <summary>Distance from a point to the shape, 0 inside it.</summary>
        internal float Distance(Vector2 p)
        {
            if (IsCircle) return Math.Max(0f, Vector2.Distance(p, center) - radius);
            return closed && Contains(p) ? 0f : SegmentDistance(p);
        }

        /// <summary>Distance between two shapes, 0 when they overlap or touch.</summary>
        internal static float Distance(Shape2D s, Shape2D t)
        {
            // Overlapping shapes give 0 here, while Unity's Physics2D.Distance reports a negative
            // distance for overlapping colliders.
            if (s.IsCircle && t.IsCircle) return Math.Max(0f, Vector2.Distance(s.center, t.center) - s.radius - t.radius);
            if (s.IsCircle) return Math.Max(0f, t.Distance(s.center) - s.radius);
            if (t.IsCircle) return Math.Max(0f, s.Distance(t.center) - t.radius);
            if (s.points.Length == 0 || t.points.Length == 0) return float.PositiveInfinity;
            if ((s.closed && s.Contains(t.points[0])) || (t.closed && t.Contains(s.points[0]))) return 0f;
            if (s.points.Length == 1) return t.Distance(s.points[0]);
            if (t.points.Length == 1) return s.Distance(t.points[0]);
            float best = float.PositiveInfinity;
            for (int i = 0; i < s.SegmentCount; i++)
            {
                s.Segment(i, out var a, out var b);
                for (int j = 0; j < t.SegmentCount; j++)
                {
                    t.Segment(j, out var c, out var d);
                    best = Math.Min(best, SegmentSegment(a, b, c, d));
                }
            }
            return best;
        }

        /// <summary>
        /// Casts a ray; a ray that starts inside an area hits it at distance 0, as Unity's queries
        /// do when they start in colliders.
        /// </summary>
        internal bool Raycast(Vector2 origin, Vector2 dir, float maxDistance, out float distance)
        {
            distance = float.PositiveInfinity;
            if ((IsCircle || closed) && Contains(origin))
            {
                distance = 0f;
                return true;
            }
            // The circle test takes dir to be of unit length, as Physics2D.Raycast makes it, so t
            // is a distance.
            if (IsCircle)
            {
                var m = origin - center;
                float b = Vector2.Dot(m, dir), c = m.sqrMagnitude - radius * radius;
                float disc = b * b - c;
                if (disc < 0f) return false;
                float t = -b - (float)Math.Sqrt(disc);
                if (t < 0f || t > maxDistance) return false;
                distance = t;
                return true;
            }
            for (int i = 0; i < SegmentCount; i++)
            {
                Segment(i, out var a, out var b);
                var e = b - a;
                float den = Cross(dir, e);
                if (Math.Abs(den) < 1e-9f) continue;
                var ao = a - origin;
                float t = Cross(ao, e) / den, u = Cross(ao, dir) / den;
                if (t < 0f || t > maxDistance || u < 0f || u > 1f || t >= distance) continue;
                distance = t;
            }
            return !float.IsPositiveInfinity(distance);
        }

        private static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        private static float PointSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            var ab = b - a;
            float len = ab.sqrMagnitude;
            float t = len > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / len) : 0f;
            return Vector2.Distance(p, a + ab * t);
        }

        private static float SegmentSegment(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            float d1 = Cross(b - a, c - a), d2 = Cross(b - a, d - a), d3 = Cross(d - c, a - c), d4 = Cross(d - c, b - c);
            if (((d1 > 0f && d2 < 0f) || (d1 < 0f && d2 > 0f)) && ((d3 > 0f && d4 < 0f) || (d3 < 0f && d4 > 0f))) return 0f;
            return Math.Min(Math.Min(PointSegment(a, c, d), PointSegment(b, c, d)),
                Math.Min(PointSegment(c, a, b), PointSegment(d, a, b)));
        }
    }
}
