/*
 * Adds attack speed to one random occupied, non-castle neighbour each round, for m_Count rounds
 * half a second apart, and spawns a visual on it. Unlike the troop effects, an empty candidate
 * list does not end the run. The sound and the sender blink still play every round, even when no
 * neighbour was boosted.
 */
using System.Collections;
using System.Collections.Generic;

using Core.Kingdoms;

using UnityEngine;

namespace Core
{
    /// <summary>
    /// On each of the m_Count steps, one random non-castle occupied neighbour gets the boost.
    /// </summary>
    public class GiveSpeedBoostToRandomAdjacentEffect : CardEffect
    {
        private int m_Count;
        private float m_SpeedBoost;

        private KingdomArea m_Sender;
        private KingdomArea[] m_Adjacents;

        public static GiveSpeedBoostToRandomAdjacentEffect Create(KingdomArea sender, int count, float speedBoost, KingdomArea[] adjacents) => new GiveSpeedBoostToRandomAdjacentEffect()
        {
            m_Count = count,
            m_SpeedBoost = speedBoost,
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
                    if (area.Placed != null && !area.IsCastle)
                        validAdjacents.Add(area);
                    else continue;

                if (validAdjacents.Count > 0)
                {
                    var area = validAdjacents[Random.Range(0, validAdjacents.Count)];
                    area.AddAttackSpeed(m_SpeedBoost);
                    // Spawned as a child so that a zero localPosition puts it at the area's
                    // origin.
                    var eff = Object.Instantiate(GameEffectSO.GetEffect("GiveSpeedBoostToRandomAdjacentEffect"), area.transform);
                    eff.transform.localPosition = Vector3.zero;
                    // Detaching keeps the world position but stops the effect from following the
                    // area afterwards.
                    eff.transform.SetParent(null);
                }

                Audio.Sfx("Forest_Effect").SetPriority(AudioPriority.BUILDING_EFFECT_OR_ATTACK).ForcePlay();
                m_Sender.Blink();
            }

            yield return new WaitForSeconds(0.5f);
        }
    }
}
