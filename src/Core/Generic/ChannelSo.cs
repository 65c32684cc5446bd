using System;
using UnityEngine;

namespace Core.Generic
{
    /// <summary>
    /// Channel asset carrying a value: Invoke keeps it as Baked and hands it to every linked
    /// listener.
    /// </summary>
    public abstract class ChannelSo<T> : ScriptableObject
    {
        private Action<T> _channel;

        [Space, SerializeField] private T _baked;

        public T Baked => _baked;

        public void Invoke(T arg)
        {
            _baked = arg;
            _channel?.Invoke(arg);
        }

        public void Link(Action<T> onInvoke)
        {
            _channel += onInvoke;
        }

        public void Unlink(Action<T> onInvoke)
        {
            _channel -= onInvoke;
        }
    }
}
