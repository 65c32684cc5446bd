// Stand-in for the Unity engine (UnityEngine): 3D physics. The game has no 3D colliders, so rays hit nothing.
namespace UnityEngine
{
    public class Collider : Component
    {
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
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            return false;
        }
    }
}
