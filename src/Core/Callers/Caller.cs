/*
 * Base for components that run Call automatically: on each enable after the OnEnableSub hook when
 * onEnable is set, and once at Start when onStart is set.
 */
using UnityEngine;

namespace Core.Callers
{
    public abstract class Caller : MonoBehaviour
    {
        [SerializeField] protected bool onStart;
        [SerializeField] protected bool onEnable;

        public abstract void Call();

        protected virtual void OnEnable()
        {
            OnEnableSub();
            if (onEnable) Call();
        }

        protected virtual void Start()
        {
            if (onStart) Call();
        }

        protected virtual void OnEnableSub() { }
    }
}
