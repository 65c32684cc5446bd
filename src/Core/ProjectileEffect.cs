/*
 * Pools projectile components built from a prefab and launches them on request. Awake stores the
 * static instance, and Create must not run before it. Create takes a projectile from the pool and
 * sets its Completed callback to release it back. It then places the projectile at the spawn point
 * and hands the flight parameters to Projectile.Setup.
 */
using Core;
using Core.Entities;

using UnityEngine;
using UnityEngine.Pool;

using Random = UnityEngine.Random;

namespace Core
{
    public class ProjectileEffect : EffectPool<Projectile>
    {
        static ProjectileEffect Instance;

        [SerializeField]
        GameObject _projectilePrefab;

        protected override void Awake()
        {
            Instance = this;
            base.Awake();
        }

        protected override Projectile OnCreateElement()
        {
            // The prefab must carry a Projectile component, since the pool stores that component
            // rather than the GameObject.
            var element = Instantiate(_projectilePrefab).GetComponent<Projectile>();
            element.transform.parent = transform;
            return element;
        }

        protected override void OnDestroyElement(Projectile element)
            => Destroy(element.gameObject);
        protected override void OnGetElement(Projectile element)
            => element.gameObject.SetActive(true);
        protected override void OnReleaseElement(Projectile element)
            => element.gameObject.SetActive(false);

        public static Projectile Create(
            Vector2 spawn, Vector2 target, float size, float duration, 
            float maxAltitude, AnimationCurve altitudeCurve, Sprite sprite, Color color, System.Action callback = null)
        {
            var projectile = Instance._pool.Get();
            // Reassigned on every launch, so a reused projectile always returns to this pool when
            // it completes.
            projectile.Completed = Completed;

            projectile.transform.position = spawn;

            projectile.Setup(target, size, duration, sprite, color, altitudeCurve, maxAltitude, callback);

            return projectile;
        }

        /// <summary>
        /// Goes through the derived pool's Release, which ignores projectiles not currently marked
        /// active.
        /// </summary>
        static void Completed(Projectile proj)
        {
            Instance._pool.Release(proj);
        }
    }
}
