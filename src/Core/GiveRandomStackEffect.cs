/*
 * For m_Count rounds, tries to give a random effect to an occupied adjacent area that is neither a
 * castle nor a building. Each round draws areas in random order without repeats and flips a coin
 * for each draw. A lost flip ends the round as a miss. A won flip ends it only if AddRandomEffect
 * returns true; otherwise the next area is tried. The run stops once no eligible neighbour
 * remains.
 */
using System.Collections;
using System.Collections.Generic;

using Core.Kingdoms;

using UnityEngine;

namespace Core
{
    public class GiveRandomStackEffect : CardEffect
    {
        private int m_Count;
        private KingdomArea m_Sender;
        private KingdomArea[] m_Adjacents;

        public static GiveRandomStackEffect Create(KingdomArea sender, int count, KingdomArea[] adjacents) => new GiveRandomStackEffect()
        {
            m_Count = count,
            m_Sender = sender,
            m_Adjacents = adjacents
        };

        public override IEnumerator Effect()
        {
            for (int i = 0; i < m_Count; i++)
            {
                var needBlink = false;
                var willAddEffect = false;
                yield return new WaitForSeconds(0.5f);

                var validAdjacents = new List<KingdomArea>();

                foreach (var area in m_Adjacents)
                    if (area.Placed != null && !area.Placed.IsCastle && !area.IsBuilding)
                        validAdjacents.Add(area);
                    else continue;

                if (validAdjacents.Count == 0)
                    yield break;

                // If every won flip is followed by AddRandomEffect returning false until the list
                // empties, needBlink stays false and the round passes with no blink or sound.
                while (validAdjacents.Count > 0 && !needBlink)
                {
                    var area = validAdjacents[Random.Range(0, validAdjacents.Count)];
                    validAdjacents.Remove(area);

                    // Range(0, 101) yields 0 to 100, so 51 of 101 values win, slightly better than
                    // even.
                    willAddEffect = Random.Range(0, 101) >= 50;
                    // True after a lost flip or a successful add; willAddEffect then tells the two
                    // apart for the sound and dust below.
                    needBlink = (!willAddEffect || area.AddRandomEffect()) || needBlink;
                }

                if (needBlink)
                {
                    m_Sender.Blink();
                    if (willAddEffect)
                    {
                        Audio.Sfx("Library_Effect").SetPriority(AudioPriority.BUILDING_EFFECT_OR_ATTACK).ForcePlay();
                    }
                    else
                    {
                        Audio.Sfx("Library_Effect_Fail").SetPriority(AudioPriority.BUILDING_EFFECT_OR_ATTACK).ForcePlay();

                        Object.Instantiate(GameEffectSO.GetEffect("Dust_Particles"), m_Sender.transform.position, Quaternion.identity);
                    }
                }



                Debug.Log($"LIBRARY - WillAddEffect: {willAddEffect}");
            }


            yield return new WaitForSeconds(0.5f);
        }
    }
}
