/*
 * Building card asset. Placing it spawns one entity from ObjectPrefab at the centre of the spawn
 * area, under the area's holder, and sets the entity's level-one sprites. It then lets the base
 * First run Repeated until the level equals CardPower. Each Repeated call plays the place effect,
 * raises the level through the base, and swaps the holder's sprites to that level. It also stacks
 * this card's local boost, plus its area boost when MAEnabled is set. At each wave start the card
 * turns its level into effects on adjacent areas, using the area that CardSo stored during First.
 */
using System;
using System.Collections.Generic;
using Core.Entities;
using Core.Kingdoms;
using Policies;
using UnityEngine;

namespace Core.Itens
{
    [CreateAssetMenu(menuName = "Cards/Build")]
    public class BuildSo : CardSo
    {
        public bool ShowStats;
        public GameObject PlaceEffect;
        public EntitySo Configuration;

        public bool SkeletonOnDeath;

        /// <summary>
        /// Stacks handed out per point of power at wave start; the GiveRandomStackEffect receives
        /// LibraryStacks times power.
        /// </summary>
        [SerializeField] [Min(0)] private int LibraryStacks;
        [Min(0)] public int ConsumeAdjacentTroops;
        [Min(0)] public int AdjacentTroops;
        [Min(0)] public int AdjacentTroopsPerTurn;
        /// <summary>
        /// Attack-speed factor for one random adjacent area; the default of 1 adds no effect at
        /// wave start, and any other value adds one.
        /// </summary>
        [Range(0, 2)] public float RandomAdjacentASpeedBoost = 1f;
        /// <summary>
        /// One back sprite per level, indexed by CardLevel - 1; FrontBuildSprites is read with the
        /// same index, so it needs at least as many entries.
        /// </summary>
        public Sprite[] BuildSprites;
        public Sprite[] FrontBuildSprites;

        protected override void OnValidate()
        {
            base.OnValidate();
        }

        public override void Instantiate(Vector3 pos, KingdomArea area, Transform parent = null)
        {
            // The entity is registered in the area's InPlot list, where CardSo's stat getters read
            // index 0. It is then reset to its parent's origin with no local rotation, so its
            // final place comes from the parent rather than from pos.
            Entity Inst = Instantiate(ObjectPrefab, pos, Quaternion.identity, parent).GetComponent<Entity>();
            area.InPlot.Add(Inst);
            Inst.CardScriptable = this;
            Inst.Area = area;
            Inst.transform.localPosition = Vector3.zero;
            Inst.transform.localEulerAngles = Vector3.zero;
        }

        public override void Instantiate(RVector2 spawnArea, KingdomArea area, Transform parent = null)
        {
            // Midpoint of the spawn bounds: Min (0,0) and Max (4,2) give (2,1).
            Vector3 center = ((spawnArea.Min + spawnArea.Max) / 2);
            Instantiate(center, area, parent);
        }

        public override void First(KingdomArea area, RVector2 spawnArea)
        {
            // The effect is created at the area's origin and then detached, so it keeps that world
            // position but no longer follows the area's transform.
            if (PlaceEffect != null)
            {
                GameObject inst = Instantiate(PlaceEffect, area.transform);
                inst.transform.localPosition = Vector3.zero;
                inst.transform.SetParent(null);
            }

            Instantiate(spawnArea, area, area.Holder.transform);
            // Level-one art goes on the first two SpriteRenderers under the holder's first child:
            // index 0 takes the back sprite and index 1 the front one.
            if (BuildSprites.Length > 0)
            {
                area.Holder.transform.GetChild(0).GetComponentsInChildren<SpriteRenderer>()[0].sprite =
                    BuildSprites[0];

                area.Holder.transform.GetChild(0).GetComponentsInChildren<SpriteRenderer>()[1].sprite =
                    FrontBuildSprites[0];
            }

            // base.First sets CardLevel to 1 and calls Repeated CardPower - 1 times, each adding
            // boosts and setting its level's sprites on the entity spawned above.
            base.First(area, spawnArea);

            // The FA boost is added once here, on first placement; later level-ups add only the M
            // and MA boosts.
            if (FAEnabled)
                area.AddAreaBoost(this, new[]
                {
                    new Boost(FAHPBoost, FAAttackStrengthBoost, FAAttackDelayBoost, FAWalkSpeedBoost,
                        FALifeStealBoost, FACritMultiplierBoost, FACritChanceBoost, FAFreezeBoost, FAThunderBoost,
                        FACombustionBoost, 0, 0, FAExplosionBoost, FASteelCoatBoost)
                });
        }

        public override void Repeated(KingdomArea area, RVector2 spawnArea)
        {
            if (PlaceEffect != null)
            {
                GameObject inst = Instantiate(PlaceEffect, area.transform);
                inst.transform.localPosition = Vector3.zero;
                inst.transform.SetParent(null);
            }

            // When _updating is clear, base.Repeated re-enters this method CardPower - 1 more
            // times, so one outside call adds CardPower levels, sprite swaps and boost sets.
            base.Repeated(area, spawnArea);

            // Uses the sprite for the current level, or the last one once the level outruns the
            // array: with 2 sprites and CardLevel 3, the else branch picks index 1.
            if (BuildSprites.Length >= CardLevel)
            {
                area.Holder.transform.GetChild(0).GetComponentsInChildren<SpriteRenderer>()[0].sprite =
                    BuildSprites[CardLevel - 1];
                area.Holder.transform.GetChild(0).GetComponentsInChildren<SpriteRenderer>()[1].sprite =
                    FrontBuildSprites[CardLevel - 1];
            }
            else if (BuildSprites.Length > 0)
            {
                area.Holder.transform.GetChild(0).GetComponentsInChildren<SpriteRenderer>()[0].sprite =
                    BuildSprites[BuildSprites.Length - 1];
                area.Holder.transform.GetChild(0).GetComponentsInChildren<SpriteRenderer>()[1].sprite =
                    FrontBuildSprites[FrontBuildSprites.Length - 1];
            }

            // Added on every Repeated call, so local boosts pile up one per level gained; First
            // itself adds none.
            area.AddLocalBoost(this, new[]
            {
                new Boost(MHPBoost, MAttackStrengthBoost, MAttackDelayBoost, MWalkSpeedBoost, MLifeStealBoost,
                    MCritMultiplierBoost, MCritChanceBoost, MFreezeBoost, MThunderBoost, MCombustionBoost, 0, 0,
                    MExplosionBoost, MSteelCoatBoost)
            });

            if (MAEnabled)
                area.AddAreaBoost(this, new[]
                {
                    new Boost(MAHPBoost, MAAttackStrengthBoost, MAAttackDelayBoost, MAWalkSpeedBoost, MALifeStealBoost,
                        MACritMultiplierBoost, MACritChanceBoost, MAFreezeBoost, MAThunderBoost, MACombustionBoost, 0, 0,
                        MAExplosionBoost, MASteelCoatBoost)
                });
        }

        public override void Clear()
        {
        }

        public override void Regen(int count, KingdomArea area, RVector2 spawnArea)
        {
        }

        protected override List<CardEffect> GetWaveStartEffects()
        {
            List<CardEffect> rtVal = new List<CardEffect>();
            // Effect strength grows with level plus a policy bonus: level 2 with an incrementer of
            // 1 gives power 3, so LibraryStacks 2 hands out 6 stacks.
            int power = CardLevel + PolicyVariables.Instance.BUILDINGS_EFFECT_INCREMENTER;

            // Effects are added in this order, and WaveStartEffects runs them in the same order.
            if (RandomAdjacentASpeedBoost != 1)
            {
                GiveSpeedBoostToRandomAdjacentEffect bs = GiveSpeedBoostToRandomAdjacentEffect.Create(_area, power,
                    RandomAdjacentASpeedBoost, _area.Adjacents);
                rtVal.Add(bs);
            }

            if (LibraryStacks > 0)
            {
                GiveRandomStackEffect bs =
                    GiveRandomStackEffect.Create(_area, (LibraryStacks * power), _area.Adjacents);
                rtVal.Add(bs);
            }

            if (AdjacentTroopsPerTurn > 0)
            {
                SpawnRandomAdjacentTroopEffect bs = SpawnRandomAdjacentTroopEffect.Create(_area,
                    (AdjacentTroopsPerTurn * power), _area.Adjacents);
                rtVal.Add(bs);
            }

            if (ConsumeAdjacentTroops > 0)
            {
                ConsumeTroopEffect bs =
                    ConsumeTroopEffect.Create(_area, (ConsumeAdjacentTroops * power), _area.Adjacents);
                rtVal.Add(bs);
            }

            return rtVal;
        }

        protected override List<CardEffect> GetWaveEndEffects()
        {
            return new List<CardEffect>();
        }
    }
}
