// Stand-in for the Unity engine (UnityEngine): ScriptableObject, a data asset outside the scenes.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = Create(type);
            so.Enable();
            return so;
        }

        /// <summary>An instance of the ScriptableObject class of this (short) name.</summary>
        public static ScriptableObject CreateInstance(string className)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic)
                    continue;
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException e)
                {
                    types = Array.FindAll(e.Types, t => t != null);
                }
                foreach (Type t in types)
                    if (t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract)
                        return CreateInstance(t);
            }
            Debug.LogError($"Instance of {className} couldn't be created because there is no script with that name.");
            return null;
        }

        /// <summary>A new instance that has not had Awake/OnEnable yet (for loading and cloning).</summary>
        internal static ScriptableObject Create(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serialization.FillDefaults(so);
            Player.Remember(so);
            return so;
        }

        /// <summary>Awake then OnEnable, as the engine calls them on a created or loaded asset.</summary>
        internal void Enable()
        {
            Player.SendMessage(this, "Awake");
            Player.SendMessage(this, "OnEnable");
        }

        internal override void DestroyNow()
        {
            Player.SendMessage(this, "OnDisable");
            Player.SendMessage(this, "OnDestroy");
            base.DestroyNow();
        }
    }
}
