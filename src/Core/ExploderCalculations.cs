/*
 * Each physics step, triggers every living exploder that is within its attack range of a living
 * opposing unit. The exploder list is captured when a wave begins and cleared when it ends, so
 * checks run only during a wave. Exploders spawned after the wave starts are not checked.
 */
using Core.Entities;

using UnityEngine;

namespace Core
{
    public class ExploderCalculations : MonoBehaviour
    {
        private Exploder[] m_Exploders;

        private void Awake()
        {
            Wave.Begin += OnWaveStart;
            Wave.End += OnWaveEnd;
        }

        private void OnDestroy()
        {
            Wave.Begin -= OnWaveStart;
            Wave.End -= OnWaveEnd;
        }

        private void OnWaveStart(WaveType waveType)
        {
            this.m_Exploders = Object.FindObjectsOfType<Core.Entities.Exploder>();
        }

        private void OnWaveEnd() => m_Exploders = null;

        private void FixedUpdate()
        {
            if (m_Exploders == null)
                return;

            for (int i = 0; i < m_Exploders.Length; i++)
            {
                var exploder = m_Exploders[i];

                if (!exploder.IsAlive)
                    continue;

                // Enemy exploders are tested against allies, and ally exploders against enemies.
                var targetToCheckAgainst = exploder.IsEnemy ? Wave.Allies : Wave.Enemies;

                for (int j = 0; j < targetToCheckAgainst.Count; j++)
                {
                    var target = targetToCheckAgainst[j];

                    if (!target.IsAlive) continue;

                    // The 0.1 margin makes the check slightly stricter: with AttackRange 2, a
                    // target 1.95 away sums to 2.05 and does not trigger. ExploderAttack can run
                    // once per in-range target in one step.
                    if (((exploder.transform.position - target.transform.position).magnitude + 0.1f) <= exploder.Scriptable.AttackRange)
                        exploder.ExploderAttack();
                }
            }
        }

    }
}
