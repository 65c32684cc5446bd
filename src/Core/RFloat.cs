using UnityEngine;

namespace Core
{
    /// <summary>
    /// Base data structure extended for floats
    /// </summary>
    public struct RFloat
    {
        public float Max { get; set; }
        public float Min { get; set; }

        float _value;
        /// <summary>
        /// Clamping Value
        /// </summary>
        public float Value { get => _value; set => _value = Mathf.Clamp(value, Min, Max); }

        public RFloat(float value, float min, float max)
        {
            _value = value;
            Min = min;
            Max = max;
        }
    }
}
