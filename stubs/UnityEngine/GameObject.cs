// Stand-in for the Unity engine (UnityEngine): GameObject, a named node of the hierarchy holding components.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal SceneData m_Scene;
        internal bool m_IsPrefab;
        private Transform m_Transform;

        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        /// <summary>A copy in the making (Instantiate): not yet placed in a scene unless under a parent.</summary>
        internal GameObject(string name, Type transformType, Transform parent)
        {
            this.name = name;
            m_Transform = (Transform)Activator.CreateInstance(transformType, true);
            m_Transform.Attach(this);
            m_Components.Add(m_Transform);
            if (parent != null)
                m_Transform.AttachTo(parent);
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = Array.Exists(components, t => typeof(RectTransform).IsAssignableFrom(t));
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.Attach(this);
            m_Components.Add(m_Transform);
            SceneManager.AddRoot(this, SceneManager.ActiveSceneData);
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t))
                    AddComponent(t);
        }

        public Transform transform => m_Transform;

        /// <summary>
        /// Any string is accepted here, also through Component.tag. Unity throws when the tag is
        /// not defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is kept here, while Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public Scene scene => new Scene(transform.root.gameObject.m_Scene);

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy => m_ActiveSelf && !m_Destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
                return;
            if (value)
            {
                m_ActiveSelf = true;
                if (activeInHierarchy)
                    Player.Activate(this);
            }
            else
            {
                bool wasActive = activeInHierarchy;
                m_ActiveSelf = false;
                if (wasActive)
                    Player.Deactivate(this);
            }
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// This stub does not check DisallowMultipleComponent, so a second instance of such a type
        /// is added. Unity refuses to add it and returns null.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.Attach(this);
            m_Components.Add(c);
            Serialization.FillDefaults(c);
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type) == null)
                    AddComponent(req.m_Type);
            if (activeInHierarchy)
                Player.Activate(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                    return c;
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_Components)
                if (c is T t && !c.m_Destroyed)
                    list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            foreach (T found in transform.Walk<T>(includeInactive))
                return found;
            return default;
        }

        public T[] GetComponentsInChildren<T>() =>
            new List<T>(transform.Walk<T>(false)).ToArray();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy)
                    continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default;
        }

        /// <summary>The first active object with this name, or a path "a/b" below a root.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in SceneManager.AllGameObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (name.Contains('/'))
                {
                    if (go.transform.parent is null)
                    {
                        Transform t = go.transform.Find(name.Substring(name.IndexOf('/') + 1));
                        if (go.name == name.Substring(0, name.IndexOf('/')) && t != null && t.gameObject.activeInHierarchy)
                            return t.gameObject;
                    }
                }
                else if (go.name == name)
                    return go;
            }
            return null;
        }

        internal override void DestroyNow() => Player.DestroyGameObject(this);
    }
}
