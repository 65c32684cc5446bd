/*
 * Configures a transition through chained calls, since every setter returns the configuration
 * interface. Play or PlayNow then starts it and hands back an ITransition, which reports progress
 * or cancels it.
 */
using UnityEngine;

namespace Core
{
    /// <summary>
    /// Settings of a transition before it plays.
    /// </summary>
    public interface ITransitionConfiguration
    {
        ITransitionConfiguration SetStyle(TransitionStyle style);
        /// <summary>
        /// Picks the style by a string nickname instead of the enum.
        /// </summary>
        ITransitionConfiguration SetStyle(string styleNickname);
        ITransitionConfiguration SetColor(Color color);
        ITransitionConfiguration SetDuration(float duration);
        ITransitionConfiguration SetCompleteEvent(System.Action onComplete);
        ITransitionConfiguration SetProgressEvent(System.Action<float> onProgressUpdate);
        ITransitionConfiguration SetAnimationCurve(AnimationCurve curve);
        ITransition Play();
        ITransition PlayNow();
    }

    /// <summary>
    /// A transition that has started.
    /// </summary>
    public interface ITransition
    {
        float GetProgress();
        void Cancel();
    }
}
