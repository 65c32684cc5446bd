using TMPro;

using I2.Loc;

using Core.UI;

namespace GameplayInterface
{
    /// <summary>
    /// Shop header shown over the card picker while the wave king's cards are on sale.
    /// </summary>
    public class GameplayUI_ShopView : UISubController<GameplayUI>, IUIPanelEnabler, IUIInitializer, IUIFadeInFromBottomAnimation
    {
        /// <summary>
        /// Needs the GameplayUI instance to exist.
        /// </summary>
        public static bool IsVisible => GameplayUI.Instance.GetSubController<GameplayUI_ShopView>().gameObject.activeSelf;

        #region Basic UI Behaviour
        //STATUS
        private void OnEnable()
        {
            if (Controller == null) return;

            ((IUIFadeInFromBottomAnimation)this).FadeInFromBottomAnimation(0.5f, Controller.PanelAnimation);
        }

        public void Initialize()
        {
            TMP_Text title = Q<TMP_Text>("Title");
            title.text = LocalizationManager.GetTermTranslation("GameplayUI_ShopView_Title");
        }

        public void Show()
        {
            EnableUI<GameplayUI_ShopView>();
        }

        public void Hide()
        {
            DisableUI<GameplayUI_ShopView>();
        }
        #endregion
    }
}
