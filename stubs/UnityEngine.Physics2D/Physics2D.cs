// Stand-in for Unity's 2D physics module (UnityEngine): colliders as shapes placed by their
// transform, found by overlap queries; no simulation runs. A rigidbody keeps its state only.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        /// <summary>
        /// The shape's centre in world space.
        /// </summary>
        protected Vector2 Center
        {
            get
            {
                var scale = transform.lossyScale;
                return (Vector2)transform.position + new Vector2(offset.x * scale.x, offset.y * scale.y);
            }
        }

        /// <summary>
        /// The plain collider is a point at its centre.
        /// </summary>
        internal virtual bool OverlapsCircle(Vector2 point, float radius)
        {
            return (Center - point).magnitude <= radius;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override bool OverlapsCircle(Vector2 point, float radius)
        {
            var scale = transform.lossyScale;
            var worldRadius = this.radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
            return (Center - point).magnitude <= radius + worldRadius;
        }
    }

    public class Rigidbody2D : Component
    {
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>
        /// The enabled colliders of active objects that touch the circle, up to the array's length.
        /// </summary>
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
        {
            int count = 0;
            foreach (var collider in Object.FindObjectsOfType<Collider2D>())
            {
                if (count < results.Length && collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0
                    && collider.OverlapsCircle(point, radius))
                {
                    results[count++] = collider;
                }
            }
            return count;
        }
    }
}
