/*
 * A castle whose attack throws an effect object from the world origin along an arc to the aimed
 * point, then deals area damage to living enemies there. The flight runs in a coroutine, so the
 * blast, camera impulse and damage all happen only after the arc ends. The blast radius grows by
 * 10% of the projectile range for each card level of the placed card.
 */
using System.Collections;
using Core.Cameras;
using Core.Itens;
using Core.Kingdoms;
using Policies;
using UnityEngine;

namespace Core.Entities
{
    public class Castle : CastleBase
    {
        /// <summary>
        /// Flight time in seconds; the Progress loop drives both the straight-line interpolation
        /// and the height curve over this span.
        /// </summary>
        private const float ATTACK_DURATION = .85f;
        
        [SerializeField] private float m_MaxAltitude;
        /// <summary>
        /// Sampled with the flight progress and scaled by m_MaxAltitude, so the curve's values at
        /// its two ends set how high the effect starts and lands.
        /// </summary>
        [SerializeField] private AnimationCurve m_AttackCurve;
        
        protected override void Attack(Vector2 target)
        {
            Audio.Sfx("Attack_KingOfNothing").SetNickname("KingOfNothingAttack").SetPriority(AudioPriority.BUILDING_EFFECT_OR_ATTACK).ForcePlay();
            // Attack returns at once; everything below runs frame by frame and ends in the damage
            // step.
            StartCoroutine(ParabolaEffect());
            
            IEnumerator ParabolaEffect()
            {
                var fireExplosion = Instantiate(Resources.Load<GameObject>("Effects/KingOfNothingAttack"));
                fireExplosion.transform.position = Vector3.zero;
                
                foreach (var progress in new Progress(ATTACK_DURATION))
                {
                    // Position is a straight lerp from origin to target plus a vertical lift; for
                    // example, progress 0.5 with a curve value of 1 and an altitude of 3 gives the
                    // midpoint raised by 3.
                    fireExplosion.transform.position = Vector3.Lerp(Vector3.zero, target, progress)
                        + new Vector3
                        (
                            0f,
                            m_MaxAltitude * m_AttackCurve.Evaluate(progress),
                            0f
                        );
                    
                    yield return null;
                }
                
                Audio.Sfx("Attack_KingOfNothingEnd").SetNickname("KingOfNothingAttackEnd").SetPriority(AudioPriority.BUILDING_EFFECT_OR_ATTACK).ForcePlay();
                
                fireExplosion.transform.position = target;

                Destroy(fireExplosion);
                CameraController.Impulse();
                
                var strength = PlayData.AttackStrength;
                // Example: a range of 2 at card level 3 gives 2 × 1.3 = 2.6.
                var range = Scriptable.ProjectileRange * (1f + .1f * Area.Placed.CardLevel);
                
                if (SaveSettings.Instance.GODLIKE_CHEAT_ENABLED)
                    strength = 9999999f;
                
                var colliders = ExplosionChecker.OverlapCollider(target, range);
                for (var i = 0; i < colliders.Count; i++)
                    if (colliders[i].TryGetComponent(out Entity entity))
                    {
                        // Dead and non-enemy colliders are skipped, and each enemy hit adds the
                        // full strength to the area's damage total.
                        if (!entity.IsAlive)
                            continue;

                        if (!entity.IsEnemy)
                            continue;

                        entity.Damage(
                            strength,
                            0f,
                            0,
                            null,
                            false,
                            true
                        );
                        
                        Area.AddDamage(strength);
                    }

                CombustionEffect.Create(target, range);
            }
        }
    }
}
