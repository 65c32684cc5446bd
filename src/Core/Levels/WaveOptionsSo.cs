/*
 * Holds wave, event, game-speed and spawn settings in an asset created from the Core/Levels menu.
 * Most members are public fields with defaults that are meant to be edited in the inspector. The
 * only logic is GetRarity. It makes a weighted random pick over a rarity-chance table, which is
 * this asset's own RarityChances unless the caller passes another table.
 */
using System;
using System.Linq;
using Core.Collections;
using Core.Entities;
using Core.Itens;
using UnityEngine;

namespace Core.Levels
{
    [CreateAssetMenu(menuName = "Core/Levels/Wave Options")]
    public class WaveOptionsSo : ScriptableObject
    {
        #region Encounter

        public bool AutoWaves = true;

        #endregion Encounter

        #region Wave

        public bool DisableMerchant;
        public bool DisableDiplomat;
        public bool DisableDisaster;
        public bool DisablePolicy;
        public bool OverrideGameSpeed;
        /// <summary>
        /// Min(0) keeps the inspector from storing negative speeds.
        /// </summary>
        [Min(0)] public float OverrideSpeed;
        [Min(0)] public float NormalSpeed;
        [Min(0)] public float FastSpeed;
        [Min(0)] public float SuperFastSpeed;
        public Boost EnemyBoostDiff = new Boost(1f, 1f, 1f, 1f, 1f, 1f, 1f, 0, 0, 0, 1f, 1f, 0, 0);
        public Boost EndlessGain = new Boost(1f, 1f, 1f, 1f, 1f, 1f, 1f, 0, 0, 0, 1f, 1f, 0, 0);
        public int TurnsPerWave = 1;
        public float TimeBeforeWave = 1, DelayBetweenEvents = 1f, TimeToNextWave = 1;

        public int MaximumWaves = 33,
            KingSwitchWave = 15,
            PolicyChoosingWave = 10,
            DiplomaticDays = 8,
            MerchantDays = 9,
            DisasterDays = 10,
            CurrencyPerWave = 9,
            PitCurrency = 3;

        public bool EnableRepeatingCards;
        public CardSo RepeatingCard_1, RepeatingCard_2, RepeatingCard_3;

        public bool EnableRepeatingPolicies;
        public Policies.Policy RepeatingPolicy_1, RepeatingPolicy_2, RepeatingPolicy_3;

        public bool EnableRepeatingSpawn;
        public TroopSo RepeatingTroop;

        #endregion Wave

        #region  Spawn

        public uint StartPoints;
        public float PointPow;
        public RarityChance[] RarityChances;
        public KingCollectionSo Kings;
        public GameObjectCollectionSo Formations;

        public Rarity GetRarity(RarityChance[] collection = null)
        {
            // A null argument means the asset's own table is used, so callers can pass a table
            // from elsewhere to override it.
            if (collection == null)
            {
                collection = RarityChances;
            }

            // The roll lands somewhere under the total weight. Each entry's chance is then
            // subtracted in order until the roll drops below zero. For example, with chances 70,
            // 25 and 5 and a roll of 80, subtracting 70 leaves 10, and subtracting 25 gives -15,
            // so the second rarity is picked.
            var roll = UnityEngine.Random.Range(0, collection.Select(rc => rc.Chance).Sum());
            for (int i = 0; i < collection.Length; i++)
            {
                roll -= collection[i].Chance;
                if (roll < 0) return collection[i].Rarity;
            }

            // This is reached when no subtraction went below zero, for example with an empty
            // table, where the loop never runs.
            return Rarity.Common;
        }

        #endregion  Spawn
    }
}
