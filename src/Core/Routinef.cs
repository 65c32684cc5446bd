using System;
using System.Collections;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// Small coroutine builders.
    /// </summary>
    public static class Routinef
    {
        /// <summary>
        /// Waits the delay in scaled time, then runs the method.
        /// </summary>
        public static IEnumerator Invoke(Action method, float delay)
        {
            yield return new WaitForSeconds(delay);
            method?.Invoke();
        }

        /// <summary>
        /// Runs the method after the delay on the owner, so it stops with the owner.
        /// </summary>
        public static void Invoke(Action method, float delay, UnityEngine.MonoBehaviour owner, string name = null)
        {
            owner.StartCoroutine(Invoke(method, delay));
        }

        /// <summary>
        /// Calls the method with the progress once a frame over the duration, then onComplete.
        /// </summary>
        public static IEnumerator Progress(Action<float> method, float duration, Action onComplete)
        {
            foreach (float progress in new Progress(duration))
            {
                method?.Invoke(progress);
                yield return null;
            }
            onComplete?.Invoke();
        }
    }
}
