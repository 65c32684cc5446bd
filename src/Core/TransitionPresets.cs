/*
 * Two presets that turn a progress value into an overlay colour and screen rectangle, built from
 * the colour saved by TransitionPreset.Begin in the static _startProperties. Fade keeps the
 * overlay full-screen and interpolates its alpha. Slide keeps it opaque and moves one edge across
 * the screen width. _startProperties is static on the base class, so Begin must run before In or
 * Out, and the latest Begin applies to every preset.
 */
using System;
using UnityEngine;
using UnityEngine.Scripting;

namespace Core
{
    /// <summary>
    /// El preset de transition que tiene un fade in y fade out
    /// </summary>
    [Preserve]
    public class FadeTransition : TransitionPreset {
        public override TransitionProperties Finalize(TransitionType type) {
            if (type == TransitionType.In)
                return new TransitionProperties(_startProperties.OpaqueBackground, new Rect(0, 0, Screen.width, Screen.height));
            else
                return new TransitionProperties(_startProperties.TransparentBackground, new Rect(0, 0, Screen.width, Screen.height));
        }
        public override TransitionProperties In(float Progress)  => new TransitionProperties(Color.Lerp(_startProperties.TransparentBackground, _startProperties.OpaqueBackground, Progress), new Rect(0, 0, Screen.width, Screen.height));
        public override TransitionProperties Out(float Progress) => new TransitionProperties(Color.Lerp(_startProperties.OpaqueBackground, _startProperties.TransparentBackground, Progress), new Rect(0, 0, Screen.width, Screen.height));
    }

    /// <summary>El preset de transition que tiene un slide </summary>
    internal class SlideTransition : TransitionPreset {
        public override TransitionProperties Finalize(TransitionType type) {
            if (type == TransitionType.In)
                return new TransitionProperties(_startProperties.OpaqueBackground, new Rect(0, 0, Screen.width, Screen.height));
            else
                return new TransitionProperties(_startProperties.TransparentBackground, new Rect(0, 0, Screen.width, Screen.height));
        }
        /// <summary>
        /// At Progress 0.5 on a 1920-wide screen, the overlay covers x 0 to 960 and grows from the
        /// left edge.
        /// </summary>
        public override TransitionProperties In(float Progress) => new TransitionProperties(
            _startProperties.OpaqueBackground,
            new Rect(0, 0, Screen.width * Progress, Screen.height));
        /// <summary>
        /// Out keeps the full width and shifts the left edge right, so at 0.5 the overlay starts at
        /// x 960 and its right half lies off-screen.
        /// </summary>
        public override TransitionProperties Out(float Progress) => new TransitionProperties(
            _startProperties.OpaqueBackground,
            new Rect(Screen.width * Progress, 0, Screen.width, Screen.height));
    }

}
