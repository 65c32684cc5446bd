/*
 * Root controller of the king selection screen. On enable it turns on the KingSelection_Main
 * sub-panel. Each frame it watches the menu input and loads the main menu scene with a fade. It
 * also exposes the settings asset and the panel curve that its sub-panels read.
 */
using Core;
using Core.UI;
using Core.Entities;
using TMPro;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace KingSelectionUI
{
    public class KingSelection : UIController<KingSelection>
    {
        private bool m_LoadingMenu;

        [Space]
        [SerializeField] private KingSelectionSO m_Settings;
        public KingSelectionSO Settings => m_Settings;


        [SerializeField] private AnimationCurve m_PanelAnimation;
        public AnimationCurve PanelAnimation => m_PanelAnimation;

        #region [Unity Methods]
        protected override void OnEnable()
        {
            base.OnEnable();
            this.EnableUI<KingSelection_Main>();
        }

        private void Update()
        {
            if (!Core.Input.Menu.IsDown)
                return;

            if (m_LoadingMenu)
                return;

            // The flag is set before loading starts and is never reset here, so holding or
            // repeating the menu press during the fade doesn't start a second load.
            m_LoadingMenu = true;
            Scene.Begin("MainMenu")
                 .SetStyle(LoadStyle.AfterTransition)
                 .SetTransition(TransitionStyle.Fade, Color.black, 0.5f, PanelAnimation)
                 .Load();
        }
        #endregion
    }
}
