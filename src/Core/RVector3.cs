/*
 * Holds a 3D value that is clamped per axis to Min and Max whenever Value is assigned.
 */
using UnityEngine;

namespace Core
{
    /// <summary>
    /// Base data structure extended for Vector3
    /// </summary>
    public struct RVector3
    {
        public Vector3 Max { get; set; }
        public Vector3 Min { get; set; }

        Vector3 _value;
        /// <summary>
        /// Clamping Value
        /// </summary>
        public Vector3 Value { get => _value; set => _value = new Vector3(Mathf.Clamp(value.x, Min.x, Max.x), Mathf.Clamp(value.y, Min.y, Max.y), Mathf.Clamp(value.z, Min.z, Max.z)); }

        /// <summary>
        /// The value is stored unclamped and can lie outside the range until the first assignment.
        /// Later changes to Min or Max do not reclamp the current value.
        /// </summary>
        public RVector3(Vector3 value, Vector3 min, Vector3 max)
        {
            _value = value;
            Min = min;
            Max = max;
        }
    }
}
