// Stand-in for the Unity engine (UnityEngine): the engine's serialization rules, shared by JsonUtility,
// Resources and Instantiate. A field is written when it is public (or [SerializeField]), not static,
// readonly or [NonSerialized], and of a serializable type: a primitive, string, enum, UnityEngine.Object,
// a [Serializable] class or struct, or an array / List of one of these.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serialization
    {
        private const int MaxDepth = 10;
        private static readonly Dictionary<(Type, bool), FieldInfo[]> s_Fields = new Dictionary<(Type, bool), FieldInfo[]>();

        public static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        public static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;

        public static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || typeof(Object).IsAssignableFrom(t))
                return true;
            if ((t.IsArray && t.GetArrayRank() == 1) || IsList(t))
            {
                Type e = ElementType(t);
                return ElementType(e) == null && IsSerializable(e);
            }
            return !t.IsAbstract && !t.IsGenericTypeDefinition && !t.IsPointer && t != typeof(object)
                && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IDictionary).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false) && (t.IsValueType || t.IsClass);
        }

        private static bool IsStandIn(Type t) => t.Assembly == typeof(Object).Assembly;

        /// <summary>
        /// The serialized fields of a type, base class first. For cloning, the stand-in's own engine objects
        /// also copy their private state (all fields but [NonSerialized] ones and events).
        /// </summary>
        public static FieldInfo[] Fields(Type type, bool forClone)
        {
            if (s_Fields.TryGetValue((type, forClone), out FieldInfo[] cached))
                return cached;
            var levels = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                levels.Insert(0, t);
            var list = new List<FieldInfo>();
            foreach (Type level in levels)
                foreach (FieldInfo f in level.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType))
                        continue;
                    bool engineState = forClone && IsStandIn(level) && typeof(Object).IsAssignableFrom(level);
                    if (engineState || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType)))
                        list.Add(f);
                }
            return s_Fields[(type, forClone)] = list.ToArray();
        }

        public static object NewInstance(Type t)
        {
            if (t.IsValueType)
                return Activator.CreateInstance(t);
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>As the engine leaves no serialized field null: "" strings, empty arrays and lists, new nested objects.</summary>
        public static void FillDefaults(object target, int depth = 0)
        {
            if (target == null || depth > MaxDepth || IsStandIn(target.GetType()))
                return;
            foreach (FieldInfo f in Fields(target.GetType(), false))
            {
                object value = f.GetValue(target);
                Type t = f.FieldType;
                if (value == null)
                {
                    if (t == typeof(string))
                        value = "";
                    else if (t.IsArray)
                        value = Array.CreateInstance(t.GetElementType(), 0);
                    else if (IsList(t) || (!typeof(Object).IsAssignableFrom(t) && !t.IsPrimitive && !t.IsEnum))
                        value = NewInstance(t);
                    else
                        continue;
                    f.SetValue(target, value);
                }
                if (!t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && ElementType(t) == null)
                {
                    FillDefaults(value, depth + 1);
                    if (t.IsValueType)
                        f.SetValue(target, value);
                }
            }
        }

        /// <summary>Copies the serialized fields of <paramref name="source"/> into <paramref name="target"/>,
        /// pointing references found in <paramref name="map"/> at their copies.</summary>
        public static void CopyFields(object source, object target, IDictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(source.GetType(), true))
                f.SetValue(target, Copy(f.GetValue(source), f.FieldType, map, 0));
        }

        private static object Copy(object value, Type type, IDictionary<Object, Object> map, int depth)
        {
            if (value == null)
                return null;
            if (value is Object o)
                return map.TryGetValue(o, out Object copy) ? copy : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || depth > MaxDepth)
                return value;
            if (value is Array array)
            {
                var result = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    result.SetValue(Copy(array.GetValue(i), t.GetElementType(), map, depth + 1), i);
                return result;
            }
            if (IsList(t))
            {
                var result = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                    result.Add(Copy(item, ElementType(t), map, depth + 1));
                return result;
            }
            if (value is IDictionary dictionary)
                return Activator.CreateInstance(t, dictionary);
            // Any UnityEvent field gets a new instance from NewInstance rather than a copy of the
            // source event; Unity's Instantiate copies an event's persistent listeners.
            if (value is Events.UnityEventBase)
                return NewInstance(t);
            if (!IsSerializable(t))
                return value;
            object clone = NewInstance(t);
            foreach (FieldInfo f in Fields(t, false))
                f.SetValue(clone, Copy(f.GetValue(value), f.FieldType, map, depth + 1));
            return clone;
        }
    }

    /// <summary>Instantiate: a copy of a game object with its children and components, or of an asset.</summary>
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldPositionStays, (Vector3 position, Quaternion rotation)? pose)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                Object asset = original is ScriptableObject ? ScriptableObject.Create(original.GetType()) : (Object)Serialization.NewInstance(original.GetType());
                Serialization.CopyFields(original, asset, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance));
                asset.name = original.name + "(Clone)";
                (asset as ScriptableObject)?.Enable();
                return asset;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, null, map);
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform))
                    Serialization.CopyFields(c, pair.Value, map);
            foreach (var pair in map)
                if (pair.Key is Transform t)
                    Serialization.CopyFields(t, pair.Value, map);
            copy.name = source.name + "(Clone)";
            Transform root = copy.transform;
            if (parent != null)
            {
                root.AttachTo(parent);
                if (worldPositionStays)
                {
                    root.position = source.transform.position;
                    root.rotation = source.transform.rotation;
                }
            }
            else
                SceneManagement.SceneManager.AddRoot(copy, SceneManagement.SceneManager.ActiveSceneData);
            if (pose.HasValue)
            {
                root.position = pose.Value.position;
                root.rotation = pose.Value.rotation;
            }
            if (copy.activeInHierarchy)
                Player.Activate(copy);
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform.GetType(), parent);
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                    continue;
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(go);
                go.m_Components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.m_Children)
                CopyTree(child.gameObject, go.transform, map);
            return go;
        }
    }
}
