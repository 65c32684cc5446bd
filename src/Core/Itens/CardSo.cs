/*
 * Abstract base for card assets, adding rarity, owner, a spawn prefab and three sets of stat
 * boosts to the item data. Cards are ScriptableObjects, so CardLevel and the area and bounds kept
 * by First live on the asset itself and are shared by everything holding that instance. First
 * starts the card at level 1, and Repeated raises it, using the _updating flag so that one outside
 * call repeats CardPower times in total. Subclasses decide what to spawn and which boosts to
 * apply. The stat getters read the first entity placed in the stored area, and wave effects are
 * rebuilt from the subclass on each run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Entities;
using Core.Kingdoms;
using UnityEngine;

namespace Core.Itens
{
    public abstract class CardSo : ItemSo, IEquatable<CardSo>
    {
        /// <summary>
        /// Frame asset shared by all cards, loaded lazily through FrameSo.
        /// </summary>
        private static KingFramesSo _frameSo;

        protected bool m_ShowBoosts = false;
        protected bool m_HideML;
        protected bool m_HideFA;
        protected bool m_HideMA;
        protected KingdomArea _area;
        protected RVector2 _spawnArea;
        public Rarity Rarity;
        public bool CountAsMove = true;
        /// <summary>
        /// Levels gained per placement or level-up; OnValidate lifts values below 1 back to 1.
        /// </summary>
        [Range(1, 3)] public int CardPower = 1;
        public bool ShowTerrainPopup;

        public GameObject ObjectPrefab;

        public CardOwnership Owner;

        // Boosts Infos
        [Range(0, 2)] public float MHPBoost = 1, MWalkSpeedBoost = 1, MAttackStrengthBoost = 1;
        [Range(0, 2)] public float MAttackDelayBoost = 1, MLifeStealBoost = 1, MCritMultiplierBoost = 1, MCritChanceBoost = 1;
        [Min(0)] public int MFreezeBoost = 0;
        [Min(0)] public int MThunderBoost = 0;
        [Min(0)] public int MCombustionBoost = 0;
        [Min(0)] public int MSteelCoatBoost = 0;
        [Min(0)] public int MExplosionBoost = 0;

        /// <summary>
        /// When set, BuildSo adds the FA boost set to the area on first placement.
        /// </summary>
        public bool FAEnabled;
        [Range(0, 2)] public float FAHPBoost = 1, FAWalkSpeedBoost = 1, FAAttackStrengthBoost = 1;
        [Range(0, 2)] public float FAAttackDelayBoost = 1, FALifeStealBoost = 1, FACritMultiplierBoost = 1, FACritChanceBoost = 1;
        [Min(0)] public int FAFreezeBoost = 0;
        [Min(0)] public int FAThunderBoost = 0;
        [Min(0)] public int FACombustionBoost = 0;
        [Min(0)] public int FASteelCoatBoost = 0;
        [Min(0)] public int FAExplosionBoost = 0;

        /// <summary>
        /// When set, BuildSo and CastleSo add the MA boost set as an area boost for each level
        /// gained.
        /// </summary>
        public bool MAEnabled;
        [Range(0, 2)] public float MAHPBoost = 1, MAWalkSpeedBoost = 1, MAAttackStrengthBoost = 1;
        [Range(0, 2)] public float MAAttackDelayBoost = 1, MALifeStealBoost = 1, MACritMultiplierBoost = 1, MACritChanceBoost = 1;
        [Min(0)] public int MAFreezeBoost = 0;
        [Min(0)] public int MAThunderBoost = 0;
        [Min(0)] public int MACombustionBoost = 0;
        [Min(0)] public int MASteelCoatBoost = 0;
        [Min(0)] public int MAExplosionBoost = 0;

        /// <summary>
        /// Cap checked by CanEvolve; a negative value removes the cap.
        /// </summary>
        private int m_MaxLevel = 3;

        protected static KingFramesSo FrameSo
        {
            get
            {
                // The ?? keeps the first non-null load; a failed load returns null and is retried
                // on the next access.
                return _frameSo ?? (_frameSo = Resources.Load<KingFramesSo>($"Itens/KingFrames"));
            }
        }

        /// <summary>
        /// Each read calls the subclass builder again and copies its list, so the effects reflect
        /// the current level and area.
        /// </summary>
        protected List<CardEffect> m_WaveStartEffects => new List<CardEffect>(GetWaveStartEffects());
        protected List<CardEffect> m_WaveEndEffects => new List<CardEffect>(GetWaveEndEffects());

        public void ShowBoosts()
        {
            m_ShowBoosts = true;
        }

        public void HideBoosts()
        {
            m_ShowBoosts = false;
        }

        public bool CanEvolve
        {
            get
            {
                // With the default cap of 3, levels 1 and 2 can evolve and level 3 cannot; a
                // negative cap always allows it.
                return (m_MaxLevel < 0 || CardLevel < m_MaxLevel);
            }
        }

        public void SetMaxLevel(int maxLevel)
        {
            Debug.Log($"Set {name}'s max level as {maxLevel}");

            m_MaxLevel = maxLevel;
        }

        [HideInInspector]
        public int CardLevel { get; set; }

        protected virtual void OnValidate()
        {
            if (CardPower < 1)
            {
                CardPower = 1;
            }
        }

        public bool IsWave => this is WCardSo;

        public bool IsTroop => this is TroopSo;

        public bool IsSpell => this is SpellSo;

        public bool IsCastle => this is CastleSo;

        /// <summary>
        /// CastleSo derives from BuildSo, so castles also report IsBuilding.
        /// </summary>
        public bool IsBuilding => this is BuildSo;

        public abstract void Instantiate(Vector3 pos, KingdomArea area, Transform parent = null);
        public abstract void Instantiate(RVector2 spawnArea, KingdomArea area, Transform parent = null);
        public abstract void Regen(int count, KingdomArea area, RVector2 spawnArea);
        public Sprite KingFrame => FrameSo.Request(Owner);

        /// <summary>
        /// Ignores its argument: the level-up goes through Repeated(), which uses the area and
        /// bounds saved by First. The cap is checked once beforehand, and one call may add
        /// CardPower levels.
        /// </summary>
        public virtual void LevelUp(KingdomArea area)
        {
            if (!CanEvolve)
                return;
            Repeated();
        }

        public virtual void First(KingdomArea area, RVector2 spawnArea)
        {
            _area = area;
            _spawnArea = spawnArea;
            // Placement starts at level 1, and each of the CardPower - 1 Repeated calls adds one
            // level. _updating stops those calls from looping again, so CardPower 3 ends at level
            // 3.
            CardLevel = 1;
            _updating = true;
            for (int i = 0; i < CardPower - 1; i++)
            {
                Repeated(area, spawnArea);
            }

            _updating = false;
        }

        public virtual void First(Vector2 position)
        {
        }

        /// <summary>
        /// Passes default spawn bounds.
        /// </summary>
        public virtual void First(KingdomArea area) => First(area, default);

        public void Repeated()
        {
            Repeated(_area, _spawnArea);
        }

        /// <summary>
        /// Set while a repeat loop runs, so nested Repeated calls only raise the level.
        /// </summary>
        private bool _updating = false;
        public virtual void Repeated(KingdomArea area, RVector2 spawnArea)
        {
            // Trace for CardPower 3 from level 1: the outer call makes it 2 and sees _updating
            // clear. Its loop then calls the overridden Repeated twice; those calls reach 3 and 4
            // and return at the guard.
            CardLevel++;
            if (_updating) return;
            _updating = true;
            for (int i = 0; i < CardPower - 1; i++)
            {
                Repeated(area, spawnArea);
            }
            _updating = false;
        }

        public virtual void Clear()
        {
        }

        protected abstract List<CardEffect> GetWaveStartEffects();
        protected abstract List<CardEffect> GetWaveEndEffects();

        /// <summary>
        /// Compares only the item's sprite, name key, price, prefab and every M, FA and MA boost
        /// value. Level, rarity, owner, CardPower and the enabled flags are not checked, and floats
        /// must match exactly.
        /// </summary>
        public bool Equals(CardSo other)
        {
            if (other == null) return false;
            if (ItemSprite != other.ItemSprite) return false;
            if (ItemNameString != other.ItemNameString) return false;
            if (Price != other.Price) return false;
            if (ObjectPrefab != other.ObjectPrefab) return false;
            if (MHPBoost != other.MHPBoost) return false;
            if (MWalkSpeedBoost != other.MWalkSpeedBoost) return false;
            if (MAttackStrengthBoost != other.MAttackStrengthBoost) return false;
            if (MAttackDelayBoost != other.MAttackDelayBoost) return false;
            if (MLifeStealBoost != other.MLifeStealBoost) return false;
            if (MCritMultiplierBoost != other.MCritMultiplierBoost) return false;
            if (MCritChanceBoost != other.MCritChanceBoost) return false;
            if (MFreezeBoost != other.MFreezeBoost) return false;
            if (MThunderBoost != other.MThunderBoost) return false;
            if (MCombustionBoost != other.MCombustionBoost) return false;
            if (MExplosionBoost != other.MExplosionBoost) return false;
            if (MSteelCoatBoost != other.MSteelCoatBoost) return false;
            if (FAHPBoost != other.FAHPBoost) return false;
            if (FAWalkSpeedBoost != other.FAWalkSpeedBoost) return false;
            if (FAAttackStrengthBoost != other.FAAttackStrengthBoost) return false;
            if (FAAttackDelayBoost != other.FAAttackDelayBoost) return false;
            if (FALifeStealBoost != other.FALifeStealBoost) return false;
            if (FACritMultiplierBoost != other.FACritMultiplierBoost) return false;
            if (FACritChanceBoost != other.FACritChanceBoost) return false;
            if (FAFreezeBoost != other.FAFreezeBoost) return false;
            if (FAThunderBoost != other.FAThunderBoost) return false;
            if (FACombustionBoost != other.FACombustionBoost) return false;
            if (FAExplosionBoost != other.FAExplosionBoost) return false;
            if (FASteelCoatBoost != other.FASteelCoatBoost) return false;
            if (MAHPBoost != other.MAHPBoost) return false;
            if (MAWalkSpeedBoost != other.MAWalkSpeedBoost) return false;
            if (MAAttackStrengthBoost != other.MAAttackStrengthBoost) return false;
            if (MAAttackDelayBoost != other.MAAttackDelayBoost) return false;
            if (MALifeStealBoost != other.MALifeStealBoost) return false;
            if (MACritMultiplierBoost != other.MACritMultiplierBoost) return false;
            if (MACritChanceBoost != other.MACritChanceBoost) return false;
            if (MAFreezeBoost != other.MAFreezeBoost) return false;
            if (MAThunderBoost != other.MAThunderBoost) return false;
            if (MACombustionBoost != other.MACombustionBoost) return false;
            if (MAExplosionBoost != other.MAExplosionBoost) return false;
            if (MASteelCoatBoost != other.MASteelCoatBoost) return false;
            return true;
        }

        /// <summary>
        /// These stat getters need First to have run and at least one entity in the stored area's
        /// InPlot; they read the entity at index 0.
        /// </summary>
        public virtual float GetHealth()
        {
            return _area.InPlot[0].GetMaxHP();
        }

        public virtual float GetAttack()
        {
            return _area.InPlot[0].GetAttackStrength();
        }

        public virtual float GetAttackSpeed()
        {
            return _area.InPlot[0].GetAttackSpeed();
        }

        public virtual int GetThunderStacks()
        {
            return _area.InPlot[0].GetThunderStacks();
        }

        public virtual int GetFrostStacks()
        {
            return _area.InPlot[0].GetFrostStacks();
        }

        public virtual int GetCombustionStacks()
        {
            return _area.InPlot[0].GetCombustionStacks();
        }

        /// <summary>
        /// Raises the level alone, without Repeated's boosts, sprites or CardPower loop.
        /// </summary>
        public void IncreaseCardLevel()
        {
            CardLevel++;
        }

        public IEnumerator WaveStartEffects()
        {
            // Runs effects one after another in list order, yielding each Effect() result, then
            // yields one final null.
            foreach (CardEffect cardEffect in m_WaveStartEffects)
            {
                yield return cardEffect.Effect();
            }

            yield return null;
        }

        public IEnumerator WaveEndEffects()
        {
            foreach (CardEffect cardEffect in m_WaveEndEffects)
            {
                yield return cardEffect.Effect();
            }

            yield return null;
        }

        /// <summary>
        /// Keeps only the untranslated name key and the current level.
        /// </summary>
        public CardContainer ToCardContainer()
        {
            return new CardContainer()
            {
                Name = ItemNameString,
                Level = CardLevel
            };
        }
    }
}
