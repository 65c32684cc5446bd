/*
 * A castle whose attack costs gold. If the wave's currency covers the cost, it spends it, draws
 * the same lightning bolt from above the screen, and hits every living enemy in range with
 * infinite strength. When gold is short the call returns with no effect.
 */
using Core.Itens;
using UnityEngine;

namespace Core.Entities
{
    public class Wat : CastleBase
    {
        private const float THUNDER_WIDTH = .07f;

        /// <summary>
        /// Gold spent per attack; the cheat flag makes it 0.
        /// </summary>
        [Space] [SerializeField] private int m_GoldPerAttack = 10;

        protected override void Attack(Vector2 target)
        {
            var goldCost = SaveSettings.Instance.GODLIKE_CHEAT_ENABLED ? 0 : m_GoldPerAttack;

            // An equal amount is enough: 10 currency with a cost of 10 fires and leaves 0.
            if (Wave.Data.Currency < goldCost)
                return;

            Wave.Data.ModifyCurrencyBy(-goldCost);

            var thunders = 10;
            var rayInitialPosition = Vector2.Scale(target, new Vector2(1f, 0f)) +
                                     Vector2.Scale(Camera.main.ViewportToWorldPoint(new Vector3(0f, 1.1f, 0f)), new Vector2(0f, 1f));

            var currentPosition = rayInitialPosition;
            
            Core.Cameras.CameraController.Impulse();
            Audio.Sfx("Attack_KingOfGreed").SetNickname("KingOfGreedAttack").SetPriority(AudioPriority.BUILDING_EFFECT_OR_ATTACK).ForcePlay();
            
            for (var i = 0; i <= thunders; i++)
            {
                var targetPosition = Vector2.Lerp(rayInitialPosition, target, i / (float)thunders)
                                     + new Vector2(Random.Range(-.1f, .1f), 0f);

                ThunderEffect.Create(currentPosition, targetPosition, THUNDER_WIDTH);

                currentPosition = targetPosition;
            }

            // Infinite strength is passed to Damage and also added to the area total for each
            // enemy hit.
            var strength = Mathf.Infinity;
            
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
