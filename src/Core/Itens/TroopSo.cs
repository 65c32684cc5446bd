/*
 * Card asset for a troop. It holds the entity configuration, how many troops first and repeated
 * placements add, per-level sprites, and the cost, wave and classification data copied onto each
 * spawned entity. First and Repeated spawn troops into an area's InPlot list with a spawn effect,
 * then register boosts; Regen adds troops at random points. Each of these ends by calling
 * OrganizeEntities on the area.
 */
using System;
using System.Collections.Generic;
using Core.Entities;
using Core.Kingdoms;
using CoreLib;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
namespace Core.Itens
{
    [CreateAssetMenu(menuName = "Cards/Troop")]
    public class TroopSo : CardSo
    {
        public EntitySo              Configuration;
        public int               FTroopCount;
        public int               MTroopCount;

        public Sprite Level01;
        public Sprite Level02;
        public Sprite Level03;

        public uint               Cost;
        public uint          StartWave;
        public EntityType          Type;
        public EntityRange        Range;
        public DificultyLevel Dificulty;

        /// <summary>
        /// Minimal spawn: only Area is set, so the entity gets no card, sprite, colour or InPlot
        /// entry from this method.
        /// </summary>
        public override void Instantiate(Vector3 pos, KingdomArea area, Transform parent = null)
        {
            GameObject newTroop = Object.Instantiate(
                ObjectPrefab, pos, Quaternion.identity
            );
            newTroop.GetComponent<Entity>().Area = area;
        }

        public override void Instantiate(RVector2 spawnArea, KingdomArea area, Transform parent = null)
        {
            // Used by Regen: the troop appears at a random point of the spawn area and records
            // that point as its SpawnPosition.
            Vector2 pos = spawnArea.GetRandom();

            GameObject newTroop = Object.Instantiate(
                ObjectPrefab, pos, Quaternion.identity
            );
            Entity e = newTroop.GetComponent<Entity>();
            e.CardScriptable = this;
            e.GetComponentInChildren<SpriteRenderer>().sprite = GetSprite();
            // The suffix comes from 0 to 99999, so names can repeat.
            e.name = $"Troop_{Random.Range(0, 100000)}";
            e.Area = area;
            area.InPlot.Add(e);
            e.Type = Type;
            e.Range = Range;
            e.Dificulty = Dificulty;
            e.SpawnPosition = pos;
            e.SetColor(Wave.PlayerKing.Scriptable.KingColor);
            // Matches the entity's x rotation to the camera's x tilt.
            e.transform.eulerAngles = new Vector3(Camera.main.transform.eulerAngles.x, 0, 0);
        }

        public override void First(KingdomArea area, RVector2 spawnArea)
        {
            base.First(area, spawnArea);
            // Troops are created at the origin with a zero SpawnPosition, and OrganizeEntities
            // runs only after all of them are added.
            for (int i = 0; i < FTroopCount; i++)
            {
                GameObject newTroop = Object.Instantiate(
                    ObjectPrefab, new Vector3(), Quaternion.identity
                );
                Entity e = newTroop.GetComponent<Entity>();
                
                area.InPlot.Add(e);
                e.CardScriptable = this;
                e.GetComponentInChildren<SpriteRenderer>().sprite = GetSprite();
                // The spawn effect is parented to the troop and centred on it with a zero local
                // position.
                GameObject nEffect = Object.Instantiate(
                    GameEffectSO.GetEffect("SpawnRandomAdjacentTroopEffect"),
                    e.transform
                );
                nEffect.transform.localPosition = Vector3.zero;
                e.name = $"Troop_{Random.Range(0, 100000)}";
                e.Area = area;
                e.Type = Type;
                e.Range = Range;
                e.Dificulty = Dificulty;
                e.SpawnPosition = new Vector2();
                e.SetColor(Wave.PlayerKing.Scriptable.KingColor);
                e.transform.eulerAngles = new Vector3(Camera.main.transform.eulerAngles.x, 0, 0);
            }

            // Added only when FAEnabled is set. The arguments run HP, attack strength, attack
            // delay, walk speed, life steal, crit multiplier, crit chance, freeze, thunder,
            // combustion, two zeros, explosion and steel coat.
            if (FAEnabled)
            {
                area.AddAreaBoost(this, new Boost(FAHPBoost, FAAttackStrengthBoost, FAAttackDelayBoost, FAWalkSpeedBoost, FALifeStealBoost, FACritMultiplierBoost, FACritChanceBoost, FAFreezeBoost, FAThunderBoost, FACombustionBoost, 0, 0, FAExplosionBoost, FASteelCoatBoost));
            }
            area.OrganizeEntities();
        }

        public override void Repeated(KingdomArea area, RVector2 spawnArea)
        {
            base.Repeated(area, spawnArea);

            for (int i = 0; i < MTroopCount; i++)
            {
                GameObject newTroop = Object.Instantiate(
                    ObjectPrefab, new Vector3(), Quaternion.identity
                );
                Entity e = newTroop.GetComponent<Entity>();
                
                area.InPlot.Add(e);
                e.CardScriptable = this;
                e.GetComponentInChildren<SpriteRenderer>().sprite = GetSprite();
                GameObject nEffect = Object.Instantiate(
                    GameEffectSO.GetEffect("SpawnRandomAdjacentTroopEffect"),
                    e.transform
                );
                nEffect.transform.localPosition = Vector3.zero;
                e.name = $"Troop_{Random.Range(0, 100000)}";
                e.Area = area;
                e.Type = Type;
                e.Range = Range;
                e.Dificulty = Dificulty;
                e.SpawnPosition = new Vector2();
                e.SetColor(Wave.PlayerKing.Scriptable.KingColor);
                e.transform.eulerAngles = new Vector3(Camera.main.transform.eulerAngles.x, 0, 0);
            }

            // Every repeat placement adds the M boost as a local boost, while the MA area boost is
            // added only when MAEnabled is set.
            area.AddLocalBoost(this, new Boost(MHPBoost, MAttackStrengthBoost, MAttackDelayBoost,
                                               MWalkSpeedBoost, MLifeStealBoost, MCritMultiplierBoost, MCritChanceBoost, MFreezeBoost, MThunderBoost, MCombustionBoost, 0, 0, MExplosionBoost, MSteelCoatBoost));
            
            if (MAEnabled)
                area.AddAreaBoost(this, new Boost(MAHPBoost, MAAttackStrengthBoost, MAAttackDelayBoost, MAWalkSpeedBoost, MALifeStealBoost, MACritMultiplierBoost, MACritChanceBoost, MAFreezeBoost, MAThunderBoost, MACombustionBoost, 0, 0, MAExplosionBoost, MASteelCoatBoost));
            area.OrganizeEntities();
        }
        
        public override void Regen(int count, KingdomArea area, RVector2 spawnArea)
        {
            for (int i = 0; i < count; i++)
            {
                Instantiate(spawnArea, area);
            }
            area.OrganizeEntities();
        }

        public Sprite GetSprite()
        {
            // Levels outside 1 to 3 throw NotImplementedException, so CardLevel must be set before
            // spawning.
            return CardLevel switch
            {
                1 => Level01,
                2 => Level02,
                3 => Level03,
                _ => throw new NotImplementedException()
            };
        }

        public Sprite GetRandomSprite()
        {
            // The integer Random.Range leaves out 4, so only the three level sprites can come out
            // and the default arm is never reached.
            return Random.Range(1, 4) switch
            {
                1 => Level01,
                2 => Level02,
                3 => Level03,
                _ => throw new NotImplementedException()
            };
        }

        /// <summary>
        /// Level 1 or lower gets the default boost and level 2 gets one M boost. Each level above
        /// adds one more, so level 4 combines three through the two-boost constructor.
        /// </summary>
        public Boost GetLevelBoost()
        {
            if (CardLevel <= 1)
            {
                return Boost.CreateDefault();
            }

            Boost boost = new(MHPBoost, MAttackStrengthBoost, MAttackDelayBoost, MWalkSpeedBoost, MLifeStealBoost,
                              MCritMultiplierBoost, MCritChanceBoost, MFreezeBoost, MThunderBoost, MCombustionBoost, explosionBoost: MExplosionBoost, steelCoat: MSteelCoatBoost);

            for (int i = 2; i < CardLevel; i++)
            {
                boost = new Boost(boost, new Boost(MHPBoost, MAttackStrengthBoost, MAttackDelayBoost, MWalkSpeedBoost, MLifeStealBoost,
                              MCritMultiplierBoost, MCritChanceBoost, MFreezeBoost, MThunderBoost, MCombustionBoost, explosionBoost: MExplosionBoost, steelCoat: MSteelCoatBoost));
            }
            
            return boost;
        }
        
        protected override List<CardEffect> GetWaveStartEffects() => new();
        protected override List<CardEffect> GetWaveEndEffects() => new();
        internal void SetArea(KingdomArea area)
        {
            _area = area;
        }
    }
}
