// Stand-in for UnityEngine's 2D colliders and Physics2D.Raycast: axis-aligned boxes around the transform, hit-tested for real.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>The base is usable alone here (a blank scene collider): a 1 x 1 box.</summary>
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        internal virtual Vector2 LocalSize { get { return Vector2.one; } }

        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector2 size = LocalSize;
                Vector3 center = transform.position + new Vector3(offset.x * scale.x, offset.y * scale.y, 0);
                return new Bounds(center, new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), 0));
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Vector2 LocalSize { get { return size; } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override Vector2 LocalSize { get { return new Vector2(radius * 2, radius * 2); } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, float.PositiveInfinity); }

        /// <summary>The nearest enabled collider on an active object that the ray meets; a zero direction tests the point alone.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            var best = new RaycastHit2D();
            float bestDistance = float.PositiveInfinity;
            foreach (Collider2D c in Colliders())
            {
                float d;
                if (c.OverlapPoint(origin)) d = 0f;
                else if (direction == Vector2.zero || !Enter(c.bounds, origin, direction.normalized, out d) || d > distance) continue;
                if (d >= bestDistance) continue;
                bestDistance = d;
                best = new RaycastHit2D { collider = c, distance = d, point = origin + direction.normalized * d };
            }
            return best;
        }

        static IEnumerable<Collider2D> Colliders()
        {
            foreach (GameObject go in GameObject.All.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Collider2D c in go.GetComponents<Collider2D>())
                    if (c.enabled) yield return c;
            }
        }

        /// <summary>Slab test: where a ray from outside first enters the box.</summary>
        static bool Enter(Bounds b, Vector2 o, Vector2 dir, out float t)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            t = 0f;
            for (int axis = 0; axis < 2; axis++)
            {
                float start = axis == 0 ? o.x : o.y, step = axis == 0 ? dir.x : dir.y;
                float lo = axis == 0 ? b.min.x : b.min.y, hi = axis == 0 ? b.max.x : b.max.y;
                if (step == 0f)
                {
                    if (start < lo || start > hi) return false;
                    continue;
                }
                float t1 = (lo - start) / step, t2 = (hi - start) / step;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            if (near > far || far < 0f) return false;
            t = Mathf.Max(near, 0f);
            return true;
        }
    }
}
