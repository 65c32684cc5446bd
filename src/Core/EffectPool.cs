using UnityEngine;

namespace Core
{
    /// <summary>
    /// This class is used as a base-focused pooling component.
    /// </summary>
    /// <typeparam name="T">The type is the component that should be cached.</typeparam>
    public abstract class EffectPool<T> : MonoBehaviour where T : class
    {
        #region Protected Properties
        /// <summary>
        /// The pool that the component caches in.
        /// </summary>
        protected Pool<T> _pool;
        #endregion

        #region Abstract Methods
        /// <summary>
        /// This function is called when a new element should be created. 
        /// </summary>
        /// <returns>If you use a class or script, you have to use the keyword new when calling that class - new ScriptName(). On the other hand, GameObject class is different and we DO NOT need to use new keyword when calling a static function from the GameObject class.</returns>
        protected abstract T OnCreateElement();

        /// <summary>
        /// This function is called whenever the pool returns an element.
        /// </summary>
        /// <param name="element"></param>
        protected abstract void OnGetElement(T element);

        /// <summary>
        /// This function is called whenever an element was released.
        /// </summary>
        /// <param name="element"></param>
        protected abstract void OnReleaseElement(T element);

        /// <summary>
        /// This function is called whenever an element was consumed.
        /// </summary>
        /// <param name="element"></param>
        protected abstract void OnDestroyElement(T element);
        #endregion


        #region Unity Methods
        /// <summary>
        /// Awake() is called when the script instance is being loaded.
        /// </summary>
        protected virtual void Awake()
        {
            // The pool is created in Awake, so derived classes that override Awake must call the
            // base version before using the pool. The arguments set a starting capacity of 20 and
            // a maximum of 10000 elements.
            _pool = new(OnCreateElement, OnGetElement, OnReleaseElement, OnDestroyElement, true, 20, 10000);
        }
        #endregion
    }
}
