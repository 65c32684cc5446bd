/*
 * A troop that, while a wave runs with combat on, walks toward a living ally instead of an enemy
 * and strengthens it when attacking. Update picks or re-picks the ally and steers TargetPosition
 * toward it. Attack sets AttackBlocked and starts a coroutine that takes over steering, chases the
 * ally until in range, then grants power from the attack strength. Death stops that coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Core.Entities
{
    public class Shaman : Troop
    {
        private Entity m_NextAlly;
        private Animator m_Animator;
        
        protected override void Awake()
        {
            base.Awake();

            BattlePointDisabled = true;
            m_WaitForEnemyToReachBattleGroup = false;
            m_Animator = GetComponent<Animator>();
        }
        
        // Update is called once per frame
        protected override void Update()
        {
            if (Wave.Data.Running && Wave.Data.CombatOn)
            {
                // Re-picks only when the current ally is missing or dead, so the shaman keeps one
                // target while it lives.
                if (m_NextAlly == null || !m_NextAlly.IsAlive)
                {
                    SetNextAlly();
                }

                // AttackBlocked is true while the reinforce coroutine runs, so this skip leaves
                // steering to the coroutine.
                if (!AttackBlocked && m_NextAlly != null)
                {
                    TargetPosition = m_NextAlly.transform.position;
                }

                m_LastWalkAnimState = false;
            }

            base.Update();
        }

        private void SetNextAlly()
        {
            // Prefers living allies that are not shamans; otherwise falls back to GetRandom over
            // all allies, passing itself.
            if (m_Allies.Any(entity => entity != null && entity is not Shaman && entity.IsAlive))
            {
                var allies = new List<Entity>(m_Allies.Where(entity => entity != null && entity is not Shaman && entity.IsAlive));
                m_NextAlly = allies.GetRandom();
            }
            else
            {
                m_NextAlly = m_Allies.GetRandom(this);
            }
        }
        
        protected override void Attack()
        {
            AttackBlocked = true;
            Routine.Play("Attack", ReinforceAlly(), this);
        }

        protected override void SetAttackEntityWithoutBattlePoint()
        {
            // The shaman itself serves as the attack entity when no battle point is used.
            m_AttackEntity = this;
        }

        protected override Vector3? GetTargetPosition()
        {
            return TargetPosition;
        }

        protected override void OnDeath(int combustionStacks, float lastHitDamage)
        {
            // Stopping the coroutine first keeps it from buffing an ally after death.
            Routine.Stop("Attack", this);
            base.OnDeath(combustionStacks, lastHitDamage);
        }
        
        private IEnumerator ReinforceAlly()
        {
            if (m_NextAlly == null || !m_NextAlly.IsAlive)
            {
                // Only this early exit clears m_NextAttack; the in-loop exit below leaves it as it
                // is.
                m_NextAttack = 0f;
                AttackBlocked = false;
                yield break;
            }

            TargetPosition = m_NextAlly.transform.position;
            
            while (true)
            {
                if (m_NextAlly == null || !m_NextAlly.IsAlive)
                {
                    AttackBlocked = false;
                    yield break;
                }
                
                var distance = (m_NextAlly.transform.position - transform.position).magnitude;
                // The 0.1 margin accepts stopping just short: with StopWalkDistance 1.5, a
                // distance of 1.6 counts as in range.
                var inRange = distance <= StopWalkDistance + 0.1f;
                if (inRange)
                {
                    break;
                }
                
                TargetPosition = m_NextAlly.transform.position;
                yield return null;
            }

            AttackBlocked = false;
            m_NextAlly.RecieveShamanPower(PlayData.AttackStrength);
            m_Animator.SetTrigger("Attack");

            Audio.Sfx("Attack_Shaman").SetPriority(AudioPriority.TROOP_ATTACK).ForcePlay();
        }
    }
}
