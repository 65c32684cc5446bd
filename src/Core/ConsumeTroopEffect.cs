/*
 * Removes troops one at a time from randomly chosen adjacent troop areas, and credits and blinks
 * the sender after each removal. Effect runs m_Count rounds with a half-second pause before each
 * one. Each round rebuilds the candidate list, so an area that has lost its troops can drop out.
 * The run ends early, skipping the closing pause, once no occupied troop neighbour is left.
 */
using System.Collections;
using System.Collections.Generic;

using Core.Kingdoms;

using UnityEngine;

namespace Core
{
    public class ConsumeTroopEffect : CardEffect
    {
        private int m_Count;
        private KingdomArea m_Sender;
        private KingdomArea[] m_Adjacents;

        public static ConsumeTroopEffect Create(KingdomArea sender, int count, KingdomArea[] adjacents) => new ConsumeTroopEffect()
        {
            m_Count = count,
            m_Sender = sender,
            m_Adjacents = adjacents
        };

        public override IEnumerator Effect()
        {
            for (int i = 0; i < m_Count; i++)
            {
                yield return new WaitForSeconds(0.5f);

                var validAdjacents = new List<KingdomArea>();

                foreach (var area in m_Adjacents)
                    if (area.Placed != null && area.IsTroop)
                        validAdjacents.Add(area);
                    else continue;

                if (validAdjacents.Count == 0)
                    yield break;

                // Integer Random.Range excludes the upper bound, so chosen always indexes inside
                // validAdjacents.
                var chosen = Random.Range(0, validAdjacents.Count);

                validAdjacents[chosen].RemoveTroops(1);

                Audio.Sfx("Mangler_Connect").SetPriority(AudioPriority.BUILDING_EFFECT_OR_ATTACK).ForcePlay();
                m_Sender.ConsumedTroop();
                m_Sender.Blink();
            }


            yield return new WaitForSeconds(0.5f);
        }
    }
}
