// Stand-in for the Unity engine (UnityEngine): 3D physics. Rays hit box colliders (axis-aligned boxes
// placed and scaled by their transform); nothing is simulated.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        /// <summary>The distance along the ray to where it enters the collider, or -1 if it misses.</summary>
        internal virtual float Intersect(Vector3 origin, Vector3 direction) => -1f;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override float Intersect(Vector3 origin, Vector3 direction)
        {
            Vector3 c = transform.TransformPoint(center), s = Vector3.Scale(size, transform.lossyScale);
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
            float[] min = { c.x - Math.Abs(s.x) / 2f, c.y - Math.Abs(s.y) / 2f, c.z - Math.Abs(s.z) / 2f };
            float[] max = { c.x + Math.Abs(s.x) / 2f, c.y + Math.Abs(s.y) / 2f, c.z + Math.Abs(s.z) / 2f };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < min[i] || o[i] > max[i])
                        return -1f;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far && far >= 0f ? Math.Max(near, 0f) : -1f;
        }
    }

    public class Rigidbody : Component
    {
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Collider collider { get; set; }
    }

    public static class Physics
    {
        /// <summary>The nearest collider of an active object that the ray enters within the distance.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            float best = float.PositiveInfinity;
            Vector3 dir = direction.normalized;
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                float t = collider.gameObject.layer == 2 ? -1f : collider.Intersect(origin, dir);
                if (t >= 0f && t <= maxDistance && t < best)
                {
                    best = t;
                    hitInfo = new RaycastHit { point = origin + dir * t, collider = collider };
                }
            }
            return hitInfo.collider != null;
        }
    }
}
