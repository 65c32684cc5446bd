using System;
using System.Collections;
using UnityEngine;

namespace Core
{
    public static class Shake
    {
        /// <summary>
        /// Moves the target randomly around its position by up to intensity for the duration, puts
        /// it back, then calls onComplete.
        /// </summary>
        public static void Position(Transform target, float duration, float intensity, Action onComplete)
        {
            Routine.Play("Shake", ShakeImpl(), target);

            IEnumerator ShakeImpl()
            {
                Vector3 start = target.localPosition;
                foreach (float _ in new Progress(duration))
                {
                    if (target == null)
                        yield break;
                    target.localPosition = start + new Vector3(UnityEngine.Random.Range(-intensity, intensity), UnityEngine.Random.Range(-intensity, intensity), 0f);
                    yield return null;
                }
                if (target == null)
                    yield break;
                target.localPosition = start;
                onComplete?.Invoke();
            }
        }
    }
}
