/*
 * Loads the serialized scene when Call runs, building the request through the Scene.Begin chain
 * with the configured pre- and post-load delays and transition settings.
 */
using UnityEngine;
using static Core.Scene;

namespace Core.Callers
{
    public class SceneCaller : Caller
    {
        [Space]

        [SerializeField, Scene] private string _scene;

        [Header("Delay")]
        [SerializeField] private float _preLoadDelay;
        [SerializeField] private float _postLoadDelay;

        [Header("Transition")]
        [SerializeField] private TransitionStyle _transitionStyle;
        [SerializeField] private float _transitionDuration;
        [SerializeField] private Color _transitionColor;

        public override void Call()
        {
            // The load style is fixed to AfterTransition here rather than serialized, so every
            // instance of this component uses that order.
            Scene.Begin(_scene)
                .SetPreLoadDelay(_preLoadDelay)
                .SetPostLoadDelay(_postLoadDelay)
                .SetTransition(_transitionStyle, _transitionColor, _transitionDuration)
                .SetStyle(LoadStyle.AfterTransition)
                .Load();
        }
    }
}
