/*
 * Root controller of the gameplay screen. Each time it is enabled it publishes itself as the
 * static Instance, counts one more game played and saves the settings. It then sets the starting
 * panel layout: the battle bar is off, the shop, policy and merchant views are hidden, and only
 * the speed view is shown.
 */
using System;

using UnityEngine;

using Core;
using Core.UI;

using Action = System.Action;
using TMPro;
using UnityEngine.UI;

namespace GameplayInterface
{
    public class GameplayUI : UIController<GameplayUI>
    {
        //SERIALIZED
        [SerializeField] AnimationCurve m_PanelAnimation;
        //API
        //GETTERS
        //Others
        public static GameplayUI Instance { get; private set; }
        public AnimationCurve PanelAnimation => m_PanelAnimation;

        //STATUS
        protected override void OnEnable()
        {
            base.OnEnable();
            Instance = this;

            SaveSettings.Instance.GAMES_PLAYED++;
            Save.Settings();

            DisableUI<GameplayUI_BattleBar>();
            GetSubController<GameplayUI_ShopView>().Hide();
            GetSubController<Core.GameplayUI_PolicyView>().Hide();
            GetSubController<GameplayUI_MerchantView>().Hide();
            GetSubController<Core.GameplayUI_ChangeSpeedView>().Show();
        }

        public void SetOpacity(int opacity)
        {
            GetComponent<CanvasGroup>().alpha = opacity;
        }
    }
}
