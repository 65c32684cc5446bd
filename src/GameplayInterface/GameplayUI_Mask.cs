/*
 * Fades a mask overlay and positions its Holder child from a viewport coordinate. Show places the
 * holder at once and fades the mask in, and Hide fades it out. MoveTo glides the holder from its
 * current spot to a new one. Show and Hide share one routine name, while MoveTo uses another.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core;
using Core.UI;

namespace GameplayInterface
{
    public class GameplayUI_Mask : UISubController<GameplayUI>, IUIInitializer
    {
        //PRIVATES
        private CanvasGroup m_MaskCG;
        private RectTransform m_Holder;

        public void Initialize()
        {
            m_MaskCG = GetComponent<CanvasGroup>();
            m_Holder = Q<RectTransform>("Holder");

            // The mask is invisible until Show is called.
            m_MaskCG.alpha = 0;
        }

        public void Show(Vector3 viewport)
        {
            Routine.Play("FadeMask", FadeInRoutine(), this);

            IEnumerator FadeInRoutine()
            {
                const float widthReference = 1440;
                // Viewport x is scaled by 1440 times the screen aspect ratio, and y by 1080. On a
                // 1920x1080 screen the ratio is 2560, so (0.5, 0.5) lands at (1280, 540).
                float ratio = widthReference * Screen.width / Screen.height;

                viewport = new Vector3(viewport.x * ratio, viewport.y * 1080);

                m_Holder.anchoredPosition = viewport;

                foreach (var opacity in new ProgressRealtime(1, Controller.PanelAnimation))
                {
                    m_MaskCG.alpha = opacity;
                    yield return null;
                }
                // Pinned to 1 in case the last progress value falls short of 1.
                m_MaskCG.alpha = 1;
            }
        }

        public void Hide()
        {
            Routine.Play("FadeMask", FadeOutRoutine(), this);

            IEnumerator FadeOutRoutine()
            {
                foreach (var opacity in new ProgressRealtime(1, Controller.PanelAnimation))
                {
                    m_MaskCG.alpha = 1 - opacity;
                    yield return null;
                }
                m_MaskCG.alpha = 0;
            }
        }

        internal void MoveTo(Vector3 viewport)
        {
            // Its own routine name, so a move runs beside a Show or Hide and the fade still ends.
            Routine.Play("MoveMask", MoveRoutine(), this);

            IEnumerator MoveRoutine()
            {
                // Starts from wherever the holder is now, including part way through an earlier
                // move.
                Vector3 startPos = m_Holder.anchoredPosition;
                const float widthReference = 1440;
                float ratio = widthReference * Screen.width / Screen.height;
                viewport = new Vector3(viewport.x * ratio, viewport.y * 1080);

                m_Holder.anchoredPosition = startPos;

                foreach (var progress in new ProgressRealtime(1, Controller.PanelAnimation))
                {
                    m_Holder.anchoredPosition = Vector3.Lerp(startPos, viewport, progress);
                    yield return null;
                }
                m_Holder.anchoredPosition = viewport;
            }
        }
    }
}
