/*
 * Rectangle defined by a local offset and size on this transform, used to pick random points, test
 * whether a world point lies inside, and draw itself as a gizmo. LocalMin and LocalMax give the
 * corners in world space, while the private WorldMin and WorldMax give them in local space. For
 * that reason, InsideCollider moves the point into local space before it compares.
 */
using System;
using UnityEngine;

namespace Core.Components
{
    // A general purpose rect
    public class RectCollider : MonoBehaviour
    {
        public Vector2 Offset => _offset;
        public Vector3 Position => transform.localToWorldMatrix.MultiplyPoint3x4(_offset);
        public Vector2 Size => (Vector2)transform.lossyScale * _size;

        public Vector3 LocalMax => transform.localToWorldMatrix.MultiplyPoint3x4(_offset + _size / 2);
        public Vector3 LocalMin => transform.localToWorldMatrix.MultiplyPoint3x4(_offset - _size / 2);

        private Vector3 WorldMin => _offset - _size / 2;
        private Vector3 WorldMax => _offset + _size / 2;

        [SerializeField] private Vector2 _offset;
        [SerializeField] private Vector2 _size = new(1, 1);

        private bool _insideTrigger;
        public bool InsideTrigger
        {
            get => _insideTrigger;
            // Setting the same value again fires nothing; a change fires OnEnter when true and
            // OnExit when false.
            private set
            {
                if (_insideTrigger == value) return;
                _insideTrigger = value;
                if (value) OnEnter?.Invoke();
                else OnExit?.Invoke();
            }
        }

        public event Action OnEnter;
        public event Action OnExit;

        public Vector2 RandomPos()
        {
            // Min and max are taken per axis because rotation or negative scale can swap which
            // world corner is larger; the point is drawn from the axis-aligned box that the two
            // corners span.
            float minX = Mathf.Min(LocalMin.x, LocalMax.x);
            float maxX = Mathf.Max(LocalMin.x, LocalMax.x);
            float maxY = Mathf.Max(LocalMin.y, LocalMax.y);
            float minY = Mathf.Min(LocalMin.y, LocalMax.y);
            return new(UnityEngine.Random.Range(minX, maxX), UnityEngine.Random.Range(minY, maxY));
        }

        public void SetBounds(Vector3 offset, Vector3 size)
        {
            _size = size;
            _offset = offset;
        }

        public bool InsideCollider(Vector3 position)
        {
            var pos = transform.worldToLocalMatrix.MultiplyPoint3x4(position);
            float x = pos.x, y = pos.y;
            float minX = WorldMin.x, maxX = WorldMax.x;
            float maxY = WorldMax.y, minY = WorldMin.y;

            // Edges are exclusive: a point exactly on the border counts as outside.
            if (x <= minX || x >= maxX) return false;
            if (y <= minY || y >= maxY) return false;
            return true;
        }

        public void OnDrawGizmosSelected()
        {
            DrawGizmo();
        }

        public void DrawGizmo(Color? fill = null, Color? border = null)
        {
            Color f = fill ?? new(0, 1, 0, 0.13f), b = border ?? new(0, 1, 0, 1);        
            Gizmosf.DrawCubeWithBorder(_offset, _size, f, b, transform.localToWorldMatrix);
        }
    }
}
