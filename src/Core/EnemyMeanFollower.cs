/*
 * Each physics step, moves this object to a blended position of the current wave's living enemies.
 * The enemy list is taken from Wave.Enemies when a wave begins.
 */
using Core.Entities;
using System.Collections.Generic;
using UnityEngine;

namespace Core
{
    public class EnemyMeanFollower : MonoBehaviour
    {
        private List<Entity> m_Enemies;

        private void Awake()
        {
            Wave.Begin += WaveStart;
        }

        private void OnDestroy()
        {
            Wave.Begin -= WaveStart;
        }

        private void FixedUpdate()
        {
            if (!Wave.Data.Running) return;

            Vector3? v3 = null;
            for (int i = 0; i < m_Enemies.Count; i++)
            {
                if (m_Enemies[i] == null || !m_Enemies[i].IsAlive) continue;

                // Each new enemy is averaged with the running result, so later enemies weigh more:
                // x positions 0, 4 and 8 give 5.
                if (!v3.HasValue) v3 = m_Enemies[i].transform.position;
                else v3 = (v3 + m_Enemies[i].transform.position) / 2F;
            }


            // With no living enemy, the follower goes to the origin.
            transform.position = v3 ?? Vector3.zero;
        }

        void WaveStart (WaveType wt)
        {
            m_Enemies = Wave.Enemies;
        }
    }
}
