using UnityEngine;

namespace Core.Entities
{
    /// <summary>
    /// A unit's base stats, ranges and projectile; Entity.GetPlayData applies the boosts on top.
    /// </summary>
    [CreateAssetMenu(menuName = "Game/Entities/Entity")]
    public class EntitySo : ScriptableObject
    {
        [Header("Stats")]
        public float MaxHP;
        public float LifeSteal;
        public float WalkSpeed;
        public float AttackStrength;
        /// <summary>
        /// Seconds between attacks.
        /// </summary>
        public float AttackDelay;
        public float CriticalMultiplier;
        public float CriticalChance;

        [Header("Powers")]
        public int FreezePower;
        public int ThunderPower;
        public int CombustionPower;
        public int ExplosionPower;
        public int SteelCoatPower;

        [Header("Ranges")]
        public float StopWalkDistance;
        public float AttackRange;
        /// <summary>
        /// Splash radius around the hit target.
        /// </summary>
        public float ProjectileRange;
        public bool IsRanged;

        [Header("Projectile")]
        public bool ProjectileBased;
        public float ProjectileSize;
        public float ProjDuration;
        public float MaxAltitude;
        public AnimationCurve AltitudeCurve;
        public Sprite ProjSprite;
    }
}
