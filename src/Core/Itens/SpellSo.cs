/*
 * Abstract spell card that spawns no entity: placing it plays the optional place effect and hands
 * the area to the subclass's Apply. It gives no wave effects, and subclasses supply pit use,
 * placement checks and a description.
 */
using System.Collections.Generic;
using UnityEngine;
using Core.Kingdoms;

namespace Core.Itens
{
    [CreateAssetMenu(menuName = "Cards/Spell")]
    public abstract class SpellSo : CardSo
    {
        public GameObject PlaceEffect;

        /// <summary>
        /// Awake hides only MA; OnValidate below also hides ML and FA.
        /// </summary>
        private void Awake()
        {
            m_HideMA = true;
        }

        protected override void OnValidate()
        {
            base.OnValidate();

            m_HideMA = true;
            m_HideFA = true;
            m_HideML = true;
        }

        private string m_DevDescription
        {
            get
            {
                return DevsDescription();
            }
        }

        public override void Instantiate(Vector3 pos, KingdomArea area, Transform parent = null)
        {
        }

        public override void Instantiate(RVector2 spawnArea, KingdomArea area, Transform parent = null)
        {
        }

        public override void Regen(int count, KingdomArea area, RVector2 spawnArea)
        {
        }

        /// <summary>
        /// Does not call base.First, so CardLevel and the stored area and bounds stay unchanged.
        /// </summary>
        public override void First(KingdomArea area, RVector2 spawnArea)
        {
            if (PlaceEffect != null)
            {
                GameObject inst = Instantiate(PlaceEffect, area.transform);
                inst.transform.localPosition = Vector3.zero;
                inst.transform.SetParent(null);
            }

            Apply(area);
        }

        protected abstract void Apply(KingdomArea area);
        public abstract void ApplyOnPit();
        public abstract string DevsDescription();

        protected override List<CardEffect> GetWaveStartEffects()
        {
            return new List<CardEffect>();
        }

        protected override List<CardEffect> GetWaveEndEffects()
        {
            return new List<CardEffect>();
        }

        public abstract bool CanPlace(KingdomArea area);
    }
}
