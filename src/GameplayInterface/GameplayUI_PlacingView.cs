using System.Collections;
using UnityEngine;

using Core;
using Core.UI;

namespace GameplayInterface
{
    /// <summary>
    /// Placing-phase HUD: its wave timeline fades in while cards can be placed or a wave runs and
    /// out while a panel covers the field.
    /// </summary>
    public class GameplayUI_PlacingView : UISubController<GameplayUI>, IUIInitializer
    {
        //PRIVATES
        private CanvasGroup m_Timeline;

        //STATUS
        public void Initialize()
        {
            m_Timeline = Q<CanvasGroup>("Timeline");
            m_Timeline.alpha = 0;
        }

        //API
        public void ShowTimeline()
        {
            // One routine name for both, so the latest call takes over a running fade.
            Routine.Play("Timeline", FadeTimeline(1), this);
        }

        public void HideTimeline()
        {
            Routine.Play("Timeline", FadeTimeline(0), this);
        }

        //ANIMATIONS
        IEnumerator FadeTimeline(float target)
        {
            float start = m_Timeline.alpha;
            foreach (var progress in new Progress(0.5f, Controller.PanelAnimation))
            {
                m_Timeline.alpha = Mathf.Lerp(start, target, progress);
                yield return null;
            }
            m_Timeline.alpha = target;
        }
    }
}
