// Stand-in for the Unity engine (UnityEngine): Object, the base of everything the engine owns.
// A destroyed object compares equal to null; Destroy takes effect at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextId;
        [NonSerialized] private readonly int m_InstanceID = ++s_NextId;
        [NonSerialized] private string m_Name = "";
        [NonSerialized] internal bool m_Destroyed;

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) => m_Name = value ?? "";

        public override string ToString() => $"{name} ({GetType().FullName})";

        private static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o.m_Destroyed;

        public static implicit operator bool(Object exists) => IsAlive(exists);

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = !IsAlive(x), yNull = !IsAlive(y);
            if (xNull || yNull)
                return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
                return false;
            return this == (Object)other;
        }

        public override int GetHashCode() => m_InstanceID;

        // ---- creation ----

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Cloner.Clone(original, parent, worldPositionStays, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Cloner.Clone(original, null, false, (position, rotation));

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Cloner.Clone(original, parent, false, (position, rotation));

        // ---- destruction ----

        /// <summary>Destroys the object at the end of the frame, or once <paramref name="t"/> seconds have passed.</summary>
        public static void Destroy(Object obj)
        {
            if (!IsAlive(obj))
                return;
            // The object is queued, and Player.Step destroys it at the end of the frame, after the
            // end-of-frame coroutines. Unlike Unity, this stub has no Destroy overload that takes
            // a delay in seconds.
            Player.ScheduleDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsAlive(obj))
                return;
            obj.DestroyNow();
        }

        internal virtual void DestroyNow()
        {
            m_Destroyed = true;
            Player.Forget(this);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is null)
                return;
            SceneManagement.SceneManager.MoveToDontDestroyOnLoad(go.transform.root.gameObject);
        }

        // ---- finding ----

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (T found in Find<T>())
                return found;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => new List<T>(Find<T>()).ToArray();

        /// <summary>Loaded objects of a type: components and game objects of active objects in the loaded scenes, then other live objects.</summary>
        private static IEnumerable<T> Find<T>() where T : Object
        {
            foreach (GameObject go in SceneManagement.SceneManager.AllGameObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (go is T asT)
                    yield return asT;
                foreach (Component c in go.m_Components.ToArray())
                    if (c is T cT && c)
                        yield return cT;
            }
            foreach (Object o in Player.LiveAssets())
                if (o is T oT && o)
                    yield return oT;
        }
    }
}
