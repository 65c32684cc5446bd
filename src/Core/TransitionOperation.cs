/*
 * Holds the settings for one screen transition and hands itself to the static Transition class to
 * run. Each Set method stores one value and returns the same object, so calls can be chained
 * before Play or PlayNow. Progress starts at 0 and is never changed by this class itself.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Core
{
    public class TransitionOperation : ITransitionConfiguration, ITransition
	{
        internal TransitionType Type;
		internal string Name;
        internal Color Color;
        internal float Duration;
        internal AnimationCurve Curve;

        internal System.Action OnComplete;
        internal System.Action<float> OnProgressUpdate;

        internal float Progress;


        private TransitionOperation()
        {

        }

        internal TransitionOperation(TransitionType type) : this()
        {
            Type = type;
            Duration = 1f;
            Progress = 0f;
            Color = Color.black;
            // The default name is the bare style text, such as "Fade", with no "Transition"
            // suffix.
            Name = $"{TransitionStyle.Fade}";
        }

        public ITransitionConfiguration SetStyle(TransitionStyle style)
        {
            // For example, TransitionStyle.Fade becomes "FadeTransition".
            Name = $"{style}Transition";
            return this;
        }

        public ITransitionConfiguration SetStyle(string styleNickname)
        {
            // The string is stored exactly as given, with no suffix added.
            Name = styleNickname;
            return this;
        }

        public ITransitionConfiguration SetColor(Color color)
        {
            Color = color;
            return this;
        }

        public ITransitionConfiguration SetDuration(float duration)
        {
            Duration = duration;
            return this;
        }

        public ITransitionConfiguration SetCompleteEvent(System.Action onComplete)
        {
            OnComplete = onComplete;
            return this;
        }

        public ITransitionConfiguration SetProgressEvent(System.Action<float> onProgressUpdate)
        {
            OnProgressUpdate = onProgressUpdate;
            return this;
        }

        public ITransitionConfiguration SetAnimationCurve(AnimationCurve curve)
        {
            Curve = curve;
            return this;
        }

        public ITransition Play()
        {
            Transition.Begin(this);
            return this;
        }

        public ITransition PlayNow()
        {
            // Calls Cancel before Begin, which Play does not do.
            Transition.Cancel();
            Transition.Begin(this);
            return this;
        }

        public float GetProgress()
        {
            return Progress;
        }

        public void Cancel()
        {
            // Calls the static Transition.Cancel, so it is not limited to this instance.
            Transition.Cancel();
        }
    }
}
