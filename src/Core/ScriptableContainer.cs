using System;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// This base class for your container data
    /// </summary>
    public abstract class ScriptableContainer : ScriptableObject
    {
        #region Private Properties
        /// <summary>
        /// Intended to record whether the persistence check has already run.
        /// </summary>
        private bool m_PersistentChecked = false;
        /// <summary>
        /// Collects the callbacks queued through ScheduleOnBecamePersistent.
        /// </summary>
        private Action m_OnBecamePersistent;
        private UnityEngine.Object[] m_NestedScriptables;
        #endregion

        #region Public Properties
        /// <summary>
        /// This property contains all nested objects
        /// </summary>
        public UnityEngine.Object[] NestedScriptables => m_NestedScriptables;
        #endregion

        #region Public Events
        /// <summary>
        /// Listeners receive the full array of nested objects.
        /// </summary>
        public event Action<UnityEngine.Object[]> OnNestedUpdate;
        #endregion

        #region Unity Methods
        /// <summary>
        /// Awake() is called when the script instance is being loaded.
        /// </summary>
        protected virtual void Awake()
        {
            BecamePersistent();
        }
        #endregion

        #region Private Methods
        private async void BecamePersistent()
        {

        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// This function adds a function to the persistence callback
        /// </summary>
        /// <param name="method">The function to add</param>
        protected void ScheduleOnBecamePersistent(Action method)
        {
            m_OnBecamePersistent += method;
        }

        /// <summary>
        /// This nested fucntion is used to create your own classes
        /// </summary>
        /// <param name="name">The name of the class</param>
        /// <typeparam name="T">The type of your script</typeparam>
        /// <returns>Your independent class</returns>
        private T NestedInstance<T>(string name) where T : UnityEngine.Object, new()
        {
            // ScriptableObject types must be created through CreateInstance instead of new, so
            // they are routed away from the constructor path here.
            if (typeof(T).IsSubclassOf(typeof(ScriptableObject)))
                return NestedScriptable<T>(name);

            // Objects created this way still have their name set and are passed to
            // AddObjectToThis, the same as those made by the other paths.
            T obj = new T
            {
                name = name
            };
            AddObjectToThis(obj);
            return obj;
        }


        /// <summary>
        /// This nested fucntion is used to create your own classes
        /// </summary>
        /// <param name="name">The name of the class</param>
        /// <param name="initializer">If you have some parameters you can instantiate them here</param>
        /// <typeparam name="T">The type of your script</typeparam>
        /// <returns>Your independent class</returns>
        private T NestedInstance<T>(string name, Func<T> initializer) where T : UnityEngine.Object
        {
            // The initializer must not return null, because the name is assigned right away and a
            // null object would throw.
            T obj = initializer.Invoke();
            obj.name = name;
            AddObjectToThis(obj);
            return obj;
        }

        /// <summary>
        /// This nested fucntion is used to create your own ScriptableClasses
        /// </summary>
        /// <param name="name">The name of the class</param>
        /// <typeparam name="T">The type of your script</typeparam>
        /// <returns>Your independent scriptable class</returns>
        private T NestedScriptable<T>(string name) where T : UnityEngine.Object
        {
            // CreateInstance looks up the type by its short name only, so two ScriptableObject
            // types with the same class name in different namespaces can be confused.
            var obj = (T)(object)CreateInstance(typeof(T).Name);
            obj.name = name;
            AddObjectToThis<T>(obj);
            return obj;
        }

        /// <summary>
        /// This function requests a nested instane
        /// </summary>
        /// <param name="name">The name of the nested instance</param>
        /// <param name="result">The result of this operation</param>
        /// <typeparam name="T">The type of the nested instance</typeparam>
        protected void RequestNested<T>(string name, Action<T> result) where T : UnityEngine.Object, new()
        {
            // Runs synchronously, so the result callback has already run before RequestNested
            // returns.
            void Request()
            {
                var outOfMethod = NestedInstance<T>(name);
                // A null callback is allowed; the object is still created and passed to
                // AddObjectToThis.
                result?.Invoke(outOfMethod);
            }
            Request();
        }

        /// <summary>
        /// This function requests a nested instane
        /// </summary>
        /// <param name="name">The name of the nested instance</param>
        /// <param name="initializer">If you have some parameters you can instantiate them here</param>
        /// <param name="result">The result of this operation</param>
        /// <typeparam name="T">The type of the nested instance</typeparam>
        protected void RequestNested<T>(string name, Func<T> initializer, Action<T> result) where T : UnityEngine.Object
        {
            void Request()
            {
                // The same name is applied to whatever object the initializer returns.
                var outOfMethod = NestedInstance(name, initializer);
                result?.Invoke(outOfMethod);
            }
            Request();
        }

        private void AddObjectToThis<T>(T target) where T : UnityEngine.Object
        {
        }
        #endregion
    }
}
