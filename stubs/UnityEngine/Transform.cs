// Stand-in for the Unity engine (UnityEngine): Transform (hierarchy and local/world placement) and RectTransform.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Transform : Component
    {
        [NonSerialized] private Transform m_Parent;
        [NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();
        private Vector3 m_LocalPosition;
        private Quaternion m_LocalRotation = Quaternion.identity;
        private Vector3 m_LocalScale = Vector3.one;

        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value);
        }

        public Transform root => m_Parent is null ? this : m_Parent.root;

        public int childCount => m_Children.Count;

        public Transform GetChild(int index) => m_Children[index];

        /// <summary>A child by name, or a path "a/b" of names below this transform.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.m_Children)
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                if (next is null)
                    return null;
                current = next;
            }
            return current;
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, m_Parent))
                return;
            for (Transform t = parent; t != null; t = t.m_Parent)
                if (ReferenceEquals(t, this))
                    return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            if (m_Parent is null)
                SceneManager.RemoveRoot(gameObject);
            else
                m_Parent.m_Children.Remove(this);
            m_Parent = parent;
            if (parent is null)
                SceneManager.AddRoot(gameObject, SceneManager.ActiveSceneData);
            else
                parent.m_Children.Add(this);
            if (worldPositionStays)
            {
                rotation = rot;
                Vector3 ps = parent is null ? Vector3.one : parent.lossyScale;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
                position = pos;
            }
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive && !isActive)
                Player.Deactivate(gameObject);
            else if (!wasActive && isActive)
                Player.Activate(gameObject);
        }

        /// <summary>Hangs this (a new, unplaced copy) under a parent, keeping its local placement.</summary>
        internal void AttachTo(Transform parent)
        {
            m_Parent = parent;
            parent.m_Children.Add(this);
        }

        private static float Div(float a, float b) => b == 0f ? a : a / b;

        // ---- placement ----

        public Vector3 localPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = value;
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        public Vector3 localEulerAngles
        {
            get => m_LocalRotation.eulerAngles;
            set => m_LocalRotation = Quaternion.Euler(value);
        }

        public Quaternion rotation
        {
            get => m_Parent is null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_Parent is null ? value : m_Parent.rotation.Inverse() * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent is null ? value : m_Parent.worldToLocalMatrix.MultiplyPoint3x4(value);
        }

        /// <summary>
        /// This is the product of each ancestor's local scale, axis by axis, and it ignores
        /// rotation. Unity reads lossyScale off the world matrix, so under a rotated, unevenly
        /// scaled parent the two can differ.
        /// </summary>
        public Vector3 lossyScale
        {
            get
            {
                Vector3 ps = m_Parent is null ? Vector3.one : m_Parent.lossyScale;
                return Vector3.Scale(ps, m_LocalScale);
            }
        }

        public Vector3 forward => rotation * Vector3.forward;

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return m_Parent is null ? local : Matrix4x4.Multiply(m_Parent.localToWorldMatrix, local);
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 TransformPoint(Vector3 position) => localToWorldMatrix.MultiplyPoint3x4(position);

        /// <summary>This transform and every descendant, depth first.</summary>
        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in m_Children.ToArray())
                foreach (Transform t in child.SelfAndDescendants())
                    yield return t;
        }

        internal IEnumerable<T> Walk<T>(bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeInHierarchy)
                yield break;
            foreach (T c in gameObject.GetComponents<T>())
                yield return c;
            foreach (Transform child in m_Children.ToArray())
                foreach (T c in child.Walk<T>(includeInactive))
                    yield return c;
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Here it is only localPosition's x and y, keeping z. In Unity it is the pivot's offset
        /// from the anchor reference point, and this class models neither anchors nor pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }
}
