using TMPro;

using I2.Loc;

using GameplayInterface;
using Core.UI;

namespace Core
{
    /// <summary>
    /// Policy header shown over the card picker while the policies are offered.
    /// </summary>
    public class GameplayUI_PolicyView : UISubController<GameplayUI>, IUIPanelEnabler, IUIInitializer, IUIFadeInFromBottomAnimation
    {
        /// <summary>
        /// Needs the GameplayUI instance to exist.
        /// </summary>
        public static bool IsVisible => GameplayUI.Instance.GetSubController<GameplayUI_PolicyView>().gameObject.activeSelf;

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
            title.text = LocalizationManager.GetTermTranslation("GameplayUI_PolicyView_Title");
        }

        public void Show()
        {
            EnableUI<GameplayUI_PolicyView>();
        }

        public void Hide()
        {
            DisableUI<GameplayUI_PolicyView>();
        }
        #endregion
    }
}
