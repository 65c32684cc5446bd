using UnityEngine;

namespace Core
{
    /// <summary>
    /// Settings of a transition before it plays.
    /// </summary>
    public interface ITransitionConfiguration
    {
        ITransitionConfiguration SetStyle(TransitionStyle style);
        ITransitionConfiguration SetStyle(string styleNickname);
        ITransitionConfiguration SetColor(Color color);
        ITransitionConfiguration SetDuration(float duration);
        ITransitionConfiguration SetAnimationCurve(AnimationCurve curve);
        ITransition PlayNow();
    }

    /// <summary>
    /// A transition that has started.
    /// </summary>
    public interface ITransition
    {
    }
}
