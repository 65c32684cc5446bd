/*
 * Wraps a value with a change callback. Every Value assignment invokes OnValueChanged, even when
 * the new value equals the old one.
 */
using System;

namespace Core
{
    /// <summary>
    /// Represents a entity statistic
    /// </summary>
    public struct Data<T>
    {
        T _value;
        public Action<T> OnValueChanged;
        public T Value
        {
            get => _value;
            set
            {
                _value = value;
                OnValueChanged?.Invoke(value);
            }
        }

        public Data(T value)
        {
            _value = value;
            // Installs a no-op callback. A default-constructed Data has a null callback, which the
            // ?. call in the setter tolerates.
            OnValueChanged = (T a) => { };
        }
    }
}
