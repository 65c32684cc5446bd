/*
 * Adds one troop per round to a randomly chosen adjacent troop area, for m_Count rounds half a
 * second apart, with a sound and a sender blink each time. Candidates are rebuilt every round. The
 * run ends early, skipping the final pause, as soon as no occupied troop neighbour exists.
 */
using System.Collections;
using System.Collections.Generic;

using Core.Kingdoms;

using UnityEngine;

namespace Core
{
    public class SpawnRandomAdjacentTroopEffect : CardEffect
    {
        private int m_Count;
        private KingdomArea m_Sender;
        private KingdomArea[] m_Adjacents;

        public static SpawnRandomAdjacentTroopEffect Create(KingdomArea sender, int count, KingdomArea[] adjacents) => new SpawnRandomAdjacentTroopEffect()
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
                    else
                        continue;

                if (validAdjacents.Count == 0)
                    yield break;

                // Integer Random.Range excludes the upper bound, so with three candidates the
                // index is 0, 1 or 2.
                validAdjacents[Random.Range(0, validAdjacents.Count)].AddTroops(1);
                Audio.Sfx("Farm_Effect").SetPriority(AudioPriority.BUILDING_EFFECT_OR_ATTACK).ForcePlay();
                m_Sender.Blink();
            }

            yield return new WaitForSeconds(0.5f);
        }
    }
}
