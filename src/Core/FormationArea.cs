using UnityEngine;

namespace Core
{
    /// <summary>
    /// The rectangle a formation lays its troops out in, turned by an extra rotation.
    /// </summary>
    public class FormationArea : MonoBehaviour
    {
        [SerializeField] private Vector2 _offset;
        [SerializeField] private Vector2 _size = new(1, 1);
        [SerializeField] private Vector3 _rotation;

        public Vector2 Offset => _offset;
        /// <summary>
        /// Extra euler rotation added on top of the transform's own.
        /// </summary>
        public Vector3 RotationalMatrix => _rotation;

        /// <summary>
        /// As in RectCollider: LocalMin and LocalMax pass through localToWorldMatrix, so they are
        /// world-space corners; WorldMin and WorldMax are plain offset ± half size, in the object's
        /// local space.
        /// </summary>
        public Vector3 LocalMax => transform.localToWorldMatrix.MultiplyPoint3x4(_offset + _size / 2);
        public Vector3 LocalMin => transform.localToWorldMatrix.MultiplyPoint3x4(_offset - _size / 2);

        public Vector3 WorldMin => _offset - _size / 2;
        public Vector3 WorldMax => _offset + _size / 2;
    }
}
