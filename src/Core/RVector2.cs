/*
 * Holds a 2D value that is clamped per axis to a Min/Max box whenever it is assigned. It can also
 * sample random points inside that box.
 */
using UnityEngine;

namespace Core
{
    /// <summary>
    /// Base data structure extended for Vector2
    /// </summary>
    public struct RVector2
    {
        public Vector2 Max { get; set; }
        public Vector2 Min { get; set; }

        Vector2 _value;
        /// <summary>
        /// Clamping Value
        /// </summary>
        public Vector2 Value { get => _value; set => _value = new Vector2(Mathf.Clamp(value.x, Min.x, Max.x), Mathf.Clamp(value.y, Min.y, Max.y)); }

        /// <summary>
        /// The initial value is stored unclamped; only the Value setter clamps.
        /// </summary>
        public RVector2(Vector2 value, Vector2 min, Vector2 max)
        {
            _value = value;
            Min = min;
            Max = max;
        }
        /// <summary>
        /// Takes the box from the collider's local bounds and leaves the value at the zero vector,
        /// which may lie outside the box.
        /// </summary>
        public RVector2(Components.RectCollider collider)
        {
            _value = default;
            Min = collider.LocalMin;
            Max = collider.LocalMax;
        }

        /// <summary>
        /// Samples each axis independently within Min and Max, ignoring the stored Value.
        /// </summary>
        public Vector2 GetRandom()
            => new(UnityEngine.Random.Range(Min.x, Max.x), 
                UnityEngine.Random.Range(Min.y, Max.y));
    }
}
