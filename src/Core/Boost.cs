/*
 * Holds attribute multipliers and stack counts that are folded into one combined boost. Float
 * fields are factors where 1 means no change; int fields are stacks where 0 means none. The params
 * constructor starts from neutral values and applies each boost in turn: float factors are
 * compounded and int stacks are summed. AttackDelayBoost is stored inverted, so a larger atkDelay
 * input gives a smaller stored factor and a shorter delay.
 */
using Core.Itens;

using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace Core
{
    /// <summary>
    /// Base Data for Attributes Change by CardSO
    /// </summary>
    [System.Serializable]
    public struct Boost
    {
        [SerializeField]
        public float HPBoost;
        [SerializeField]
        public float AttackStrengthBoost;
        [SerializeField]
        public float AttackDelayBoost;
        [SerializeField]
        public float WalkSpeedBoost;
        [SerializeField]
        public float LifeStealBoost;
        [SerializeField]
        public float CritMultiplierBoost;
        [SerializeField]
        public float CritChanceBoost;
        [SerializeField]
        public int FreezeBoost;
        [SerializeField]
        public int ThunderBoost;
        [SerializeField]
        public int CombustionBoost;
        [SerializeField]
        public int ExplosionBoost;
        [SerializeField]
        public int SteelCoatBoost;
        [SerializeField]
        public float FreezeRangeBoost;
        [SerializeField]
        public float CombustionRangeBoost;

        /// <summary>
        /// Positional arguments set hp through critChance to 1, freeze, thunder and combustion to
        /// 0, both ranges to 1, and explosion and steel coat to 0. The constructor's parameter
        /// order differs from the field order. atkDelay 1 is stored as 1.0001.
        /// </summary>
        public static Boost CreateDefault()
            => new Boost(1, 1, 1, 1, 1, 1, 1, 0, 0, 0,1,1,0,0);

        /// <summary>
        /// Constructs Boost
        /// </summary>
        /// <param name="hp"></param>
        /// <param name="damage"></param>
        /// <param name="atkDelay">Bigger = Faster</param>
        /// <param name="walkSpeed"></param>
        /// <param name="lifeSteal"></param>
        /// <param name="critMultiplier"></param>
        /// <param name="critChance"></param>
        public Boost(float hp = 1,
            float damage = 1,
            float atkDelay = 1,
            float walkSpeed = 1,
            float lifeSteal = 1,
            float critMultiplier = 1,
            float critChance = 1,
            int freeze = 0,
            int thunder = 0,
            int combustion = 0,
            float freezeRange = 1,
            float combustionRange = 1,
            int explosionBoost = 0,
            int steelCoat = 0)
        {
            HPBoost = hp;
            AttackStrengthBoost = damage;
            // Mirrors the factor around 2, so a bigger input shortens the delay: 1 becomes 1.0001,
            // 1.5 becomes 0.5001, and 2 becomes 0.0001. The extra 0.0001 keeps the stored factor
            // above zero at an input of 2.
            AttackDelayBoost = 2.0001f - atkDelay;
            WalkSpeedBoost = walkSpeed;
            LifeStealBoost = lifeSteal;
            CritMultiplierBoost = critMultiplier;
            CritChanceBoost = critChance;
            FreezeBoost = freeze;
            ThunderBoost = thunder;
            CombustionBoost = combustion;
            FreezeRangeBoost = freezeRange;
            CombustionRangeBoost = combustionRange;
            ExplosionBoost = explosionBoost;
            SteelCoatBoost = steelCoat;
        }

        /// <summary>
        /// Constructs Accumulated Boost
        /// </summary>
        /// <param name="boosts"></param>
        public Boost(params Boost[] boosts)
        {
            // Starts from neutral values, so an empty array gives the default boost, except that
            // AttackDelayBoost here is exactly 1 rather than 1.0001.
            HPBoost             = 1;
            AttackStrengthBoost = 1;
            AttackDelayBoost    = 1;
            LifeStealBoost      = 1;
            CritChanceBoost     = 1;
            CritMultiplierBoost = 1;
            WalkSpeedBoost      = 1;
            FreezeBoost         = 0;
            ThunderBoost        = 0;
            CombustionBoost     = 0;
            FreezeRangeBoost            = 1;
            CombustionRangeBoost        = 1;
            ExplosionBoost      = 0;
            SteelCoatBoost      = 0;

            if (boosts.Length > 0)
                for (int i = 0; i < boosts.Length; i++)
                {
                    var currBoost       = boosts[i];

                    // x += x * (b - 1) is the same as x *= b, so factors compound. For example,
                    // two HP boosts of 1.2 take HPBoost from 1 to 1.2 and then to 1.44.
                    HPBoost            += HPBoost            * (currBoost.HPBoost - 1);
                    AttackStrengthBoost+= AttackStrengthBoost* (currBoost.AttackStrengthBoost - 1);
                    // Multiplied directly because each stored delay factor is already inverted.
                    // Two boosts built with atkDelay 1.5 give 0.5001 × 0.5001, about 0.2501.
                    AttackDelayBoost   *= currBoost.AttackDelayBoost;
                    LifeStealBoost     += LifeStealBoost     * (currBoost.LifeStealBoost - 1);
                    CritChanceBoost    += CritChanceBoost    * (currBoost.CritChanceBoost - 1);
                    WalkSpeedBoost     += WalkSpeedBoost     * (currBoost.WalkSpeedBoost - 1);
                    CritMultiplierBoost+= CritMultiplierBoost* (currBoost.CritMultiplierBoost - 1);
                    FreezeRangeBoost   += FreezeRangeBoost   * (currBoost.FreezeRangeBoost - 1);
                    CombustionRangeBoost+= CombustionRangeBoost* (currBoost.CombustionRangeBoost - 1);
                    // Stacks add up linearly: freeze stacks of 1 and 2 give 3.
                    FreezeBoost        += currBoost.FreezeBoost;
                    ThunderBoost       += currBoost.ThunderBoost;
                    CombustionBoost    += currBoost.CombustionBoost;
                    ExplosionBoost     += currBoost.ExplosionBoost;
                    SteelCoatBoost     += currBoost.SteelCoatBoost;
                }
        }

        /// <summary>
        /// Outputs the public fields as indented JSON through JsonUtility.
        /// </summary>
        public override readonly string ToString()
            => JsonUtility.ToJson(this, true);
    }
}
