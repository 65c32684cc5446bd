/*
 * Pools explosion sprite objects and plays a grow-then-fade animation for each request. Awake
 * registers the component as the static instance, and Create must not run before it. Create takes
 * an object from the pool and lets the caller configure it. It then runs a coroutine on the
 * instance that scales the object up over a Progress of 0.3, fades it over a Progress of 0.1, and
 * releases it back to the pool.
 */
#region

using System;
using System.Collections;


using GameplayInterface;

using UnityEngine;
using UnityEngine.Pool;

using Random = UnityEngine.Random;

#endregion

namespace Core
{
    public class CombustionEffect : EffectPool<GameObject>
    {
        /// <summary>
        /// A single static instance; whichever component runs Awake last becomes the one that
        /// Create uses.
        /// </summary>
        static CombustionEffect Instance;
        static Pool<GameObject> Pool => Instance._pool;

        protected override void Awake()
        {
            Instance = this;
            base.Awake();
        }

        protected override GameObject OnCreateElement()
        {
            // Each new pooled object is a clone of the effect registered as "ExplosionEffect" in
            // GameEffectSO, parented under this component.
            var effect = Instantiate(GameEffectSO.GetEffect("ExplosionEffect"));
            effect.transform.parent = transform;
            return effect;
        }

        protected override void OnDestroyElement(GameObject element)
            => Destroy(element);

        protected override void OnGetElement(GameObject element)
            => element.SetActive(true);

        protected override void OnReleaseElement(GameObject element)
            => element.SetActive(false);

        public static void Create(Vector2 position, float radius, Action<GameObject> config = null)
        {
            var explosionInstance = Pool.Get();

            // config runs before position and scale are assigned, so any change it makes to those
            // two is overwritten.
            if (config != null) config.Invoke(explosionInstance);

            explosionInstance.transform.position = position;
            // Starting at zero scale keeps the sprite invisible until the growth loop begins.
            explosionInstance.transform.localScale = Vector3.zero;

            Instance.StartCoroutine(coroutine());

            IEnumerator coroutine()
            {
                var expImage = explosionInstance.GetComponent<SpriteRenderer>();
                // Scales evenly with radius: a radius of 3 gives 1.02 on each axis.
                var finalScale = 0.34f * radius * Vector3.one;

                // Resets alpha because a reused object still has the zero alpha left by its
                // previous fade.
                expImage.color = expImage.color.SetAlpha(1);

                foreach (var i in new Progress(0.3f, GameplayUI.Instance.PanelAnimation))
                {
                    explosionInstance.transform.localScale = Vector3.Lerp(Vector3.zero, finalScale, i);
                    yield return null;
                }

                // Snaps to the exact final scale, whatever the last progress value in the loop
                // was.
                explosionInstance.transform.localScale = finalScale;

                foreach (var i in new Progress(0.1f, GameplayUI.Instance.PanelAnimation))
                {
                    expImage.color = expImage.color.SetAlpha(1 - i);
                    yield return null;
                }

                expImage.color = expImage.color.SetAlpha(0);

                Pool.Release(explosionInstance);
            }
        }
    }
}
