using System.Collections;
using TMPro;
using UnityEngine;

using I2.Loc;

using Core;
using Core.UI;

namespace GameplayInterface
{
    /// <summary>
    /// Banner of the new year, shown while the day cycle runs to the next day.
    /// </summary>
    public class GameplayUI_YearShowcasePanel : UISubController<GameplayUI>, IUIInitializer
    {
        //PRIVATES
        private CanvasGroup m_CanvasGroup;
        private TMP_Text m_YearText;

        //STATUS
        public void Initialize()
        {
            m_CanvasGroup = GetComponent<CanvasGroup>();
            m_CanvasGroup.alpha = 0;
            m_CanvasGroup.interactable = false;
            m_CanvasGroup.blocksRaycasts = false;

            m_YearText = Q<TMP_Text>("YearText");
        }

        //API
        public void ShowcaseYear()
        {
            // The year that starts is the one after the wave just played, as the day cycle counts.
            m_YearText.text = LocalizationManager.GetTermTranslation("GameplayUI_YearShowcasePanel_Year").Replace("{YEAR}", (Wave.Data.Wave + 1).ToString());

            // Object must be active before Routine.Play starts the coroutine on this component.
            gameObject.SetActive(true);
            Routine.Play("ShowcaseYear", ShowCase(), this);
        }

        //ANIMATIONS
        IEnumerator ShowCase()
        {
            foreach (var opacity in new Progress(0.5f, Controller.PanelAnimation))
            {
                m_CanvasGroup.alpha = opacity;
                yield return null;
            }
            m_CanvasGroup.alpha = 1;

            yield return new WaitForSeconds(1.5f);

            foreach (var opacity in new Progress(0.5f, Controller.PanelAnimation))
            {
                m_CanvasGroup.alpha = 1 - opacity;
                yield return null;
            }
            m_CanvasGroup.alpha = 0;
            gameObject.SetActive(false);
        }
    }
}
