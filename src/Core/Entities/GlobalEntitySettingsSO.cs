using UnityEngine;

namespace Core.Entities
{
    /// <summary>
    /// Settings shared by every entity, loaded from Resources/Entities/GlobalSettings.
    /// </summary>
    [CreateAssetMenu(menuName = "Game/Entities/Global Settings")]
    public class GlobalEntitySettingsSO : ScriptableObject
    {
        /// <summary>
        /// Radius of the blast of a unit that dies with explosion power.
        /// </summary>
        public float DefaultExplosionRange;
    }
}
