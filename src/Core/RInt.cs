using UnityEngine;

namespace Core
{
    /// <summary>
    /// Base data structure extended for integers
    /// </summary>
    public struct RInt
    {
        public int Max { get; set; }
        public int Min { get; set; }

        int _value;
        /// <summary>
        /// Clamping Value
        /// </summary>
        public int Value { get => _value; set => _value = Mathf.Clamp(value, Min, Max); }

        public RInt(int value, int min, int max)
        {
            _value = value;
            Min = min;
            Max = max;
        }
    }
}
