using System;
using System.Collections;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// An arcing shot handed out by ProjectileEffect: it flies from where it is placed to the
    /// target, calls back on landing and hands itself back through Completed.
    /// </summary>
    public class Projectile : MonoBehaviour
    {
        public Action<Projectile> Completed;

        public void Setup(Vector2 target, float size, float duration, Sprite sprite, Color color, AnimationCurve altitudeCurve, float maxAltitude, Action callback)
        {
            var spriteRenderer = GetComponentInChildren<SpriteRenderer>();
            spriteRenderer.sprite = sprite;
            spriteRenderer.color = color;
            transform.localScale = Vector3.one * size;

            StartCoroutine(Fly());

            IEnumerator Fly()
            {
                Vector2 start = transform.position;

                // Straight-line travel plus a height from the curve scaled by maxAltitude.
                foreach (var progress in new Progress(duration))
                {
                    transform.position = Vector2.Lerp(start, target, progress)
                        + new Vector2(0f, maxAltitude * altitudeCurve.Evaluate(progress));
                    yield return null;
                }

                transform.position = target;

                callback?.Invoke();
                Completed?.Invoke(this);
            }
        }
    }
}
