/*
 * Builds the settings for a scene load through chained setters, then hands itself to Scene.Load.
 * Each setter only records values and returns the same object, so calls can come in any order
 * before Load. The fields stay internal, so code in this assembly reads them during the load.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace Core.Scenes
{
    public class SceneLoadOperation
    {
        internal Action OnComplete;
        internal Action<float> OnProgressUpdate;
        internal string SceneName;
        internal LoadStyle LoadStyle;
        internal bool TransitionEnabled;
        internal string TransitionName;
        internal float TransitionDuration;
        internal Color TransitionColor;
        internal AnimationCurve TransitionCurve;
        internal TimeLength PreLoadDuration;
        internal TimeLength PostLoadDuration;

        /// <summary>
        /// Sets explicit defaults: empty scene name, zero delays, no transition, AfterTransition
        /// style and no callbacks.
        /// </summary>
        SceneLoadOperation()
        {
            SceneName = "";
            PreLoadDuration = new TimeLength();
            PostLoadDuration = new TimeLength();
            TransitionEnabled = false;
            LoadStyle = LoadStyle.AfterTransition;
            OnComplete = null;
            OnProgressUpdate = null;
        }

        /// <summary>
        /// Does not chain to the parameterless constructor. The other fields keep their type
        /// defaults: TransitionEnabled false, callbacks null, and zeroed TimeLength delays.
        /// </summary>
        internal SceneLoadOperation(string sceneName)
        {
            SceneName = sceneName;
        }

        public SceneLoadOperation SetTransition(TransitionStyle style = TransitionStyle.Fade, Color? color = null, float duration = 1f, AnimationCurve curve = null)
        {
            // A null color becomes black, so the later cast to Color always has a value.
            color ??= Color.black;
            
            TransitionEnabled = true;
            // The enum name gets a suffix. For example, TransitionStyle.Fade gives
            // "FadeTransition".
            TransitionName = $"{style}Transition";
            TransitionColor = (Color)color;
            TransitionDuration = duration;
            TransitionCurve = curve;
            
            return this;
        }
        
        /// <summary>
        /// Uses the given name verbatim and leaves TransitionCurve unchanged.
        /// </summary>
        public SceneLoadOperation SetTransition(string style, Color? color = null, float duration = 1f)
        {
            color ??= Color.black;

            TransitionName = style;
            TransitionEnabled = true;
            TransitionColor = (Color)color;
            TransitionDuration = duration;

            return this;
        }

        /// <summary>
        /// The realtime flag is stored with the seconds for whoever runs the delay to read.
        /// </summary>
        public SceneLoadOperation SetPreLoadDelay(float seconds, bool realtime = false)
        {
            PreLoadDuration = new TimeLength(seconds, realtime);
            return this;
        }
        
        public SceneLoadOperation SetPostLoadDelay(float seconds, bool realtime = false)
        {
            PostLoadDuration = new TimeLength(seconds, realtime);
            return this;
        }

        public SceneLoadOperation SetStyle(LoadStyle style)
        {
            LoadStyle = style;
            return this;
        }

        public SceneLoadOperation SetCompleteEvent(Action onComplete)
        {
            OnComplete = onComplete;
            return this;
        }

        public SceneLoadOperation SetProgressEvent(Action<float> progressUpdate)
        {
            OnProgressUpdate = progressUpdate;
            return this;
        }

        /// <summary>
        /// Call this last, because setters applied afterwards change this same object.
        /// </summary>
        public void Load()
        {
            Scene.Load(this);
        }
    }

    /// <summary>
    /// Pairs a duration with a realtime flag. The default struct means zero seconds with Realtime
    /// false.
    /// </summary>
    internal struct TimeLength
    {
        public bool Realtime;
        public float TimeInSeconds;

        internal TimeLength(float seconds, bool realtime)
        {
            Realtime = realtime;
            TimeInSeconds = seconds;
        }
    }
}
