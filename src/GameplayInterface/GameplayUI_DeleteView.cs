/*
 * Bottom panel that switches cards into a delete mode. It has two child panels: Close holds the
 * delete button and Open holds the exit button. EnableDeleteMode(bool) is the one place that sets
 * the flag, swaps the two panels and moves CardUI between the Destroy and Placing states. Entering
 * the mode also fades the Open panel in.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using Core;
using Core.UI;

using I2.Loc;

using System;

namespace GameplayInterface 
{
    public class GameplayUI_DeleteView : UISubController<GameplayUI>, IUIPanelEnabler, IUIInitializer, IUIFadeInFromBottomAnimation
    {
        //PUBLICS
        public bool DeleteModeEnabled { get; private set; }

        //PRIVATES
        GameObject m_ClosePanel;
        GameObject m_OpenPanel;

        //STATUS
        #region Basic UI Behaviour

        public void Initialize()
        {
            m_ClosePanel = Q("Close");
            m_OpenPanel = Q("Open");
            //SET STARTING ACTIVE PANEL
            m_ClosePanel.SetActive(true);
            m_OpenPanel.SetActive(false);

            TMP_Text panelTitle = Q<TMP_Text>("Title");
            panelTitle.text = LocalizationManager.GetTermTranslation("DeleteMode_Title");

            Button deleteBtn = m_ClosePanel.QChilds<Button>("DeleteBtn");
            Button destroyExitBtn = m_OpenPanel.QChilds<Button>("DestroyExitBtn");

            destroyExitBtn.TranslateChildrenText("GameplayUI_DeleteView_ExitDeleteMode");

            Audio.LinkHoverSFX("UI_ButtonHover", new[] { deleteBtn, destroyExitBtn });
            Audio.LinkClickSFX("UI_ButtonClick", new[] { deleteBtn, destroyExitBtn });

            deleteBtn.onClick.AddListener(EnableDeleteMode);
            destroyExitBtn.onClick.AddListener(DisableDeleteMode);
        }

        #endregion
        //API
        public void EnableDeleteMode()
        {
            EnableDeleteMode(true);
        }

        public void DisableDeleteMode()
        {
            EnableDeleteMode(false);
        }

        public void SwitchDeleteMode()
        {
            // Toggles from the current flag, so repeated calls alternate between the two modes.
            EnableDeleteMode(!DeleteModeEnabled);
        }

        public void EnableDeleteMode(bool enable)
        {
            DeleteModeEnabled = enable;
            if (DeleteModeEnabled)
            {
                CardUI.SetState(UIState.Destroy);
                m_ClosePanel.SetActive(false);
                m_OpenPanel.SetActive(true);

                // Only entering delete mode is animated. Leaving just swaps the panels at once.
                Routine.Play("OpenAnimation", FadeInFirstPanel(), this);
            }
            else
            {
                CardUI.SetState(UIState.Placing);
                m_ClosePanel.SetActive(true);
                m_OpenPanel.SetActive(false);
            }
        }

        public void Enable()
        {
            // Enable and Hide reset the panels to the closed layout, but they leave
            // DeleteModeEnabled and the card state as they were.
            Controller.EnableUI<GameplayUI_DeleteView>();
            m_ClosePanel.SetActive(true);
            m_OpenPanel.SetActive(false);
        }

        public void Hide()
        {
            Controller.DisableUI<GameplayUI_DeleteView>();
            m_ClosePanel.SetActive(true);
            m_OpenPanel.SetActive(false);
        }

        //ANIMATIONS
        IEnumerator FadeInFirstPanel()
        {
            //Cache bg canvas
            CanvasGroup bgCanvas = m_OpenPanel.GetComponent<CanvasGroup>();

            //Deactivate
            bgCanvas.alpha = 0;

            // With alpha first forced to 0, the loop raises it along the progress values. The line
            // after the loop pins it to exactly 1.
            foreach (var _progress in new Progress(1, Controller.PanelAnimation))
            {
                bgCanvas.alpha = _progress;
                yield return null;
            }
            bgCanvas.alpha = 1;
        }
    }
}
