/*
 * Troop that always targets directly rather than through battle points, and plays its own sound
 * after each base attack. For allies under the POWERFUL_WEAK_MAGES policy, GetPlayData, GetMaxHP
 * and GetAttackStrength fix max HP at 1 and strength at 100, replacing the boosted values Troop
 * computes. Enemies keep Troop's values.
 */
using Policies;
using UnityEngine;

namespace Core.Entities
{
    public class Wizard : Troop
    {
        protected override void Awake()
        {
            base.Awake();

            BattlePointDisabled = true;
            m_WaitForEnemyToReachBattleGroup = false;
        }

        protected override void Attack()
        {
            base.Attack();
            Audio.Sfx("Attack_Wizard").SetPriority(AudioPriority.TROOP_ATTACK).ForcePlay();
        }

        protected override EntityData GetPlayData()
        {
            var data = base.GetPlayData();

            if (IsEnemy)
                return data;

            if (PolicyVariables.Instance.POWERFUL_WEAK_MAGES)
            {
                data.MaxHP = 1;
                data.AttackStrength = 100;
            }

            return data;
        }

        public override float GetMaxHP()
        {
            if (!IsEnemy && PolicyVariables.Instance.POWERFUL_WEAK_MAGES)
                return 1f;

            return base.GetMaxHP();
        }

        public override float GetAttackStrength()
        {
            if (!IsEnemy && PolicyVariables.Instance.POWERFUL_WEAK_MAGES)
                return 100;

            return base.GetAttackStrength();
        }
    }
}
