/*
 * Castle card: a building whose level-ups restore player life. Placement and wave effects come
 * from BuildSo, but Repeated is replaced: it raises CardLevel itself by exactly one and never
 * calls the base. There is therefore no CardPower loop, and a LevelUp adds a single level.
 * BuildSo.First still calls it CardPower - 1 times, each time with the life gain, sprite swap and
 * boosts.
 */
using Core.Entities;
using Core.Kingdoms;
using UnityEngine;

namespace Core.Itens
{
    [CreateAssetMenu(menuName = "Cards/Castle")]
    public class CastleSo : BuildSo
    {
        /// <summary>
        /// When set, each Repeated call adds Configuration.MaxHP to the player's life, cast to int,
        /// so 150.7 adds 150.
        /// </summary>
        [SerializeField] public bool RecoverLife = true;
        /// <summary>
        /// Colours and attack offset are exposed read-only through the properties below.
        /// </summary>
        [SerializeField] private Color m_PowerReady;
        [SerializeField] private Color m_PowerRecharge;
        [SerializeField] private Vector2 m_AttackOffset;

        public Color PowerReadyColor => m_PowerReady;
        public Color PowerRechargeColor => m_PowerRecharge;
        public Vector2 AttackOffset => m_AttackOffset;

        /// <summary>
        /// Same placement as BuildSo: the entity joins the section's InPlot and is reset to its
        /// parent's origin.
        /// </summary>
        public override void Instantiate(Vector3 pos, KingdomArea section, Transform parent = null)
        {
            Entity Inst = Instantiate(ObjectPrefab, pos, Quaternion.identity, parent).GetComponent<Entity>();
            section.InPlot.Add(Inst);
            Inst.CardScriptable = this;
            Inst.Area = section;
            Inst.transform.localPosition = Vector3.zero;
            Inst.transform.localEulerAngles = Vector3.zero;
        }

        public override void Instantiate(RVector2 spawnArea, KingdomArea section, Transform parent = null)
        {
            Vector3 center = ((spawnArea.Min + spawnArea.Max) / 2);
            Instantiate(center, section, parent);
        }

        public override void Regen(int count, KingdomArea section, RVector2 spawnArea)
        {
        }

        public override void Repeated(KingdomArea area, RVector2 spawnArea)
        {
            if (PlaceEffect != null)
            {
                GameObject inst = Instantiate(PlaceEffect, area.transform);
                inst.transform.localPosition = Vector3.zero;
                inst.transform.SetParent(null);
            }

            CardLevel++;
            if (RecoverLife)
            {
                PlayerLife.Instance.ModifyLifeBy((int)(Configuration.MaxHP));
            }

            // Same sprite choice as BuildSo: the level's sprite, or the last one once the level
            // exceeds the array.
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

            // Named arguments set explosion and steel coat, leaving the two parameters between
            // them at their defaults.
            area.AddLocalBoost(this, new[]
            {
                new Boost(MHPBoost, MAttackStrengthBoost, MAttackDelayBoost, MWalkSpeedBoost, MLifeStealBoost,
                    MCritMultiplierBoost, MCritChanceBoost, MFreezeBoost, MThunderBoost, MCombustionBoost,
                    explosionBoost: MExplosionBoost, steelCoat: MSteelCoatBoost)
            });

            if (MAEnabled)
                area.AddAreaBoost(this, new[]
                {
                    new Boost(MAHPBoost, MAAttackStrengthBoost, MAAttackDelayBoost, MAWalkSpeedBoost, MALifeStealBoost,
                        MACritMultiplierBoost, MACritChanceBoost, MAFreezeBoost, MAThunderBoost, MACombustionBoost,
                        explosionBoost: MAExplosionBoost, steelCoat: MASteelCoatBoost)
                });
        }
    }
}
