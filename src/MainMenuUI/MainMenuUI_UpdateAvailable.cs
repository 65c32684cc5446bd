/*
 * Shows a notice that an update is available. OnEnable fades the panel in and localizes its title,
 * subtitle and two buttons, which reuse the exit dialog's button names and translation terms.
 * Initialize links the click and hover sounds and the click handlers, and OnParentDisabled unlinks
 * those handlers. Yes opens an external web page, and then both choices return to the main panel.
 */
using Core;
using Core.UI;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MainMenuUI
{
    [DisallowMultipleComponent]
    public class MainMenuUI_UpdateAvailable : UISubController<MainMenuUI>, IUIPanelEnabler, IUIInitializer, IUIDisabler, IUIFadeInFromBottomAnimation
    {
        private void OnEnable()
        {
            ((IUIFadeInFromBottomAnimation)this).FadeInFromBottomAnimationLocal(0.5f, Controller.PanelAnimation);

            Q<TMP_Text>("Title").text = LocalizationManager.GetTermTranslation("MainMenu_UpdateAvailable_Title");
            Q<TMP_Text>("Subtitle").text = LocalizationManager.GetTermTranslation("MainMenu_UpdateAvailable_Subtitle");

            Q<Button>("ReallyWantToExit_YesBtn").TranslateChildrenText("MainMenu_DoYouReallyWantToExit_YesBtn");
            Q<Button>("ReallyWantToExit_NoBtn").TranslateChildrenText("MainMenu_DoYouReallyWantToExit_NoBtn");
        }

        public void Initialize()
        {
            Button yesBtn = Q<Button>("ReallyWantToExit_YesBtn");
            Button noBtn = Q<Button>("ReallyWantToExit_NoBtn");

            // Both buttons go into one array so each sound is linked to them in a single call.
            Button[] btns = Game.CreateArray(yesBtn, noBtn);
            Audio.LinkClickSFX("UI_ButtonClick", btns);
            Audio.LinkHoverSFX("UI_ButtonHover", btns);

            yesBtn.Link(OnYes);
            noBtn.Link(OnNo);
        }

        public void OnParentDisabled()
        {
            Q<Button>("ReallyWantToExit_YesBtn").Unlink(OnYes);
            Q<Button>("ReallyWantToExit_NoBtn").Unlink(OnNo);
        }

        private void OnYes()
        {
            // The page opens before the panels swap; after that the flow is the same as OnNo.
            Application.OpenURL("https://studio.example/3kings");

            this.EnableUI<MainMenuUI_Main>();
            this.DisableUI<MainMenuUI_UpdateAvailable>();
        }

        private void OnNo()
        {
            this.EnableUI<MainMenuUI_Main>();
            this.DisableUI<MainMenuUI_UpdateAvailable>();
        }
    }
}
