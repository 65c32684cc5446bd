/*
 * A castle whose attack draws a jagged lightning bolt from just above the top of the screen down
 * to the aimed point and damages every living enemy within the projectile range. The bolt and the
 * damage happen in the same call, with no delay.
 */
using Core.Itens;
using UnityEngine;

namespace Core.Entities
{
    public class Citadel : CastleBase
    {
        private const float THUNDER_WIDTH = .07f;

        protected override void Attack(Vector2 target)
        {

            var thunders = 10;
            // The start point takes x from the target and y from viewport height 1.1, which lies
            // just above the camera's top edge.
            var rayInitialPosition = Vector2.Scale(target, new Vector2(1f, 0f)) +
                                     Vector2.Scale(Camera.main.ViewportToWorldPoint(new Vector3(0f, 1.1f, 0f)), new Vector2(0f, 1f));

            var currentPosition = rayInitialPosition;
            
            Core.Cameras.CameraController.Impulse();
            Audio.Sfx("Attack_KingOfSpells").SetNickname("KingOfSpellsAttack").SetPriority(AudioPriority.BUILDING_EFFECT_OR_ATTACK).ForcePlay();
            
            // The loop runs for i = 0..10, giving 11 segments, each starting where the last ended;
            // every point, including the last, is jittered by up to 0.1 horizontally.
            for (var i = 0; i <= thunders; i++)
            {
                var targetPosition = Vector2.Lerp(rayInitialPosition, target, i / (float)thunders)
                                     + new Vector2(Random.Range(-.1f, .1f), 0f);
                
                ThunderEffect.Create(currentPosition, targetPosition, THUNDER_WIDTH);
                
                currentPosition = targetPosition;
            }
                
            var strength = PlayData.AttackStrength;

            if (SaveSettings.Instance.GODLIKE_CHEAT_ENABLED)
                strength = 9999999f;

            // The radius is the base projectile range with no card-level growth, unlike Castle.
            var colliders = ExplosionChecker.OverlapCollider(target, Scriptable.ProjectileRange);
            for (var i = 0; i < colliders.Count; i++)
                if (colliders[i].TryGetComponent(out Entity entity))
                {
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
        }
    }
}
