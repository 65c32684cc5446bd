using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// foreach gives the progress from 0 towards 1 once a frame over the duration in scaled time,
    /// through the curve when one is given, and 1 last.
    /// </summary>
    public class Progress : IEnumerable<float>
    {
        private readonly float _duration;
        private readonly AnimationCurve _curve;

        public Progress(float duration) : this(duration, null) { }

        public Progress(float duration, AnimationCurve curve)
        {
            _duration = duration;
            _curve = curve;
        }

        protected virtual float DeltaTime => Time.deltaTime;

        public IEnumerator<float> GetEnumerator()
        {
            for (float time = 0f; time < _duration; time += DeltaTime)
            {
                yield return Evaluate(time / _duration);
            }
            yield return Evaluate(1f);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private float Evaluate(float progress) => _curve == null ? progress : _curve.Evaluate(progress);
    }

    /// <summary>
    /// Progress in unscaled time, so it runs while the game is paused.
    /// </summary>
    public class ProgressRealtime : Progress
    {
        public ProgressRealtime(float duration) : base(duration) { }

        public ProgressRealtime(float duration, AnimationCurve curve) : base(duration, curve) { }

        protected override float DeltaTime => Time.unscaledDeltaTime;
    }
}
