/*
 * Base for a UI root that owns a set of sub-controllers and passes its enable and disable events
 * to them. On the first OnEnable it creates a CoroutineController bound to itself. It then asks
 * each serialized sub-controller for optional init and parent-disable callbacks and combines them
 * into multicast delegates. Later enables and disables only invoke those delegates.
 * Sub-controllers are looked up by type, so if two share a type, the first one in the array is
 * used.
 */
using System;
using UnityEngine;

namespace Core.UI
{
    using Controllers;
    
    public abstract class UIController : MonoBehaviour {
        protected UIController() { }
    }
    
    public abstract class UIController<T> : UIController where T : UIController {
        
        private bool m_initialized;

        private Action m_OnEnablers;
        private Action m_OnDisablers;
        
        [Space]
        [SerializeField] protected UISubController<T>[] m_SubControllers;
        
        private CoroutineController m_Coroutine;

        public CoroutineController Coroutine => m_Coroutine;

        /// <summary>
        /// Subclasses that override OnEnable must call base, or registration and the enable
        /// callbacks never run.
        /// </summary>
        protected virtual void OnEnable() {
            if (!m_initialized) {
                m_initialized = true;
                m_Coroutine = new CoroutineController(this);
                // Registration happens before m_OnEnablers is invoked, so each init callback also
                // runs on this first enable.
                RegisterSubControllers();
            }
            m_OnEnablers?.Invoke();
        }
        
        protected virtual void OnDisable() {
            m_OnDisablers?.Invoke();
        }
        
        private void RegisterSubControllers() {
            if (m_SubControllers == null) return;
            for (int i = 0; i < m_SubControllers.Length; i++) {
                m_SubControllers[i].SetParentController(this as T, out Action initFunc, out Action parentDisableFunc);
                if (initFunc != null)
                    m_OnEnablers += initFunc;
                if (parentDisableFunc != null)
                    m_OnDisablers += parentDisableFunc;
            }
        }
        
        /// <summary>
        /// Returns null when no array entry is of the requested type.
        /// </summary>
        public TSubController GetSubController<TSubController>() where TSubController : UISubController<T> 
            => Array.Find(m_SubControllers, x => x is TSubController) as TSubController;
        
        public TTarget GetSubControllerAs<TSubController, TTarget>() where TSubController : UISubController<T>, TTarget
            => (TTarget)GetSubController<TSubController>();
        
        public void EnableUI<TSubController>(bool enable) where TSubController : UISubController<T>, IUIPanelEnabler => 
            GetSubControllerAs<TSubController, IUIPanelEnabler>().EnableUI(enable);
        
        public void EnableUI<TSubController>() where TSubController : UISubController<T>, IUIPanelEnabler =>
            GetSubControllerAs<TSubController, IUIPanelEnabler>().EnableUI(true);
        
        public void DisableUI<TSubController>() where TSubController : UISubController<T>, IUIPanelEnabler =>
            GetSubControllerAs<TSubController, IUIPanelEnabler>().EnableUI(false);
    }
}
