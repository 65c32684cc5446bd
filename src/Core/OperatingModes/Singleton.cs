/*
 * Adds singleton components to the scene at startup and enforces one live instance per subclass.
 * At subsystem registration, Init creates a game object for each listed Singleton subtype that
 * implements IInitializeOnLoad. The generic Awake keeps the first instance and destroys the game
 * object of any later one. OnDestroy clears the reference only for the registered instance.
 */
using System.Linq;
using UnityEngine;

namespace Core.OperatingModes
{
    public abstract class Singleton : MonoBehaviour
    {
        /// <summary>
        /// Load all Singleton classes to be a component of a game object in the Hierarchy
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        internal static void Init()
        {
            var types = Game.GetSubTypesOf<Singleton>();
            foreach (var type in types)
            {
                // typeof(Singleton<>) is the open generic definition, so this skips only that
                // exact type.
                if (type == typeof(Singleton<>))
                    continue; // Don't instantiate this abstract class
                
                if (type.GetInterfaces().Any(x => x == typeof(IInitializeOnLoad)))
                {
                    var obj = new GameObject($"Instance: {type.Name}");
                    obj.AddComponent(type);
                }
            }
        }
    }

    public abstract class Singleton<T> : Singleton where T : Singleton
    {
        /// <summary>
        /// Each closed type Singleton&lt;T&gt; has its own static field, so every subclass tracks
        /// its own instance.
        /// </summary>
        private static T m_Instace;
        public static T Instance => m_Instace;

        protected void Awake()
        {
            // A duplicate is destroyed before assignment, so its SAwake hook never runs.
            if (m_Instace != null)
            {
                Destroy(gameObject);
                return;
            }

            m_Instace = this as T;

            DontDestroyOnLoad(gameObject);

            if (this is ISingletonAwake)
                (this as ISingletonAwake).SAwake();
        }

        protected void OnDestroy()
        {
            // A destroyed duplicate also reaches OnDestroy, and this check stops it from clearing
            // the real instance.
            if (m_Instace != this)
                return;

            m_Instace = null;
            
            if (this is ISingletonDestroy) 
                (this as ISingletonDestroy).SDestroy();
        }
    }
}
