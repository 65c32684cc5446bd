/*
 * A tower that fires one arrow per card level on each attack, 0.1 s apart, each at the target
 * remembered in its slot. The m_Targets slots are sized at wave start and kept across attacks. A
 * slot is refilled with a random living enemy only when its old target has died or is gone. Damage
 * is applied when each projectile lands, through a callback.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Itens;
using UnityEngine;

namespace Core.Entities
{
    public class ScoutTower : Building
    {
        private Entity[] m_Targets;
        
        [SerializeField] private Vector2 m_Offset;
        
        public override void WaveBegin(WaveType waveType)
        {
            base.WaveBegin(waveType);
            // One slot per card level, matching the loop bound in ShotArrows.
            m_Targets = new Troop[Area.Placed.CardLevel];
        }

        protected override void Attack()
        {
            Routine.Play("Shoot", ShotArrows(), this);
        }

        private void ShootArrow(Entity target)
        {
            Audio.Sfx("Attack_ScoutTower").SetPriority(AudioPriority.TROOP_ATTACK).ForcePlay();

            ProjectileEffect.Create(
                m_Offset.AsWorld(transform),
                target.transform.position,
                Scriptable.ProjectileSize,
                Scriptable.ProjDuration,
                Scriptable.MaxAltitude,
                Scriptable.AltitudeCurve,
                Scriptable.ProjSprite,
                Wave.PlayerKing.Scriptable.KingColor,
                () =>
                {
                    // The target may have died or been destroyed while the arrow flew; if so, the
                    // hit does nothing.
                    if (target == null || !target.IsAlive)
                        return;

                    // Passes false for castle damage, unlike the castle spells.
                    target.Damage(
                        PlayData.AttackStrength,
                        0f,
                        0,
                        null,
                        false,
                        false
                    );
                        
                    Area.AddDamage(PlayData.AttackStrength);
                }
            );
        }

        private void OnDrawGizmos()
        {
            Gizmosf.DrawCircle(
                m_Offset.AsWorld(transform),
                transform.forward,
                .1f,
                Color.yellow.SetAlpha(.1f),
                Color.yellow
            );
        }

        public override bool ShowAttack()
        {
            return true;
        }

        public override bool ShowAttackSpeed()
        {
            return true;
        }

        private IEnumerator ShotArrows()
        {
            // Waits one frame before the first arrow.
            yield return null;

            for (var i = 0; i < Area.Placed.CardLevel; i++)
            {
                var target = m_Targets[i];
                
                if (target == null || !target.IsAlive)
                {
                    // The Unity truthiness check below skips the slot when no living enemy is
                    // returned.
                    target = m_Enemies.Where(entity => entity != null && entity.IsAlive).GetRandom();
                    m_Targets[i] = target;
                }

                if (target)
                    ShootArrow(target);
                
                // At level 3, arrows leave about 0, 0.1 and 0.2 s after the first frame.
                yield return new WaitForSeconds(.1f);
            } 
        }
    }
}
