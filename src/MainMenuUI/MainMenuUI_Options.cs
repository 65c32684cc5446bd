/*
 * Runs the main menu options panel. Initialize finds the controls by name and hooks the volume
 * sliders, language dropdown and plot damage toggle so changes apply at once. It also hides the
 * resolution and fullscreen rows, fills the dropdowns and loads the saved values. Slider values go
 * through m_VolumeCurve to the mixer's Music and Sfx parameters. The Apply button writes the
 * control values to SaveSettings, saves them and returns to the main panel. OnParentDisabled
 * removes the listeners that Initialize added.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.Events;
using Core;
using Core.UI;
using TMPro;
using I2.Loc;

namespace MainMenuUI
{
    [DisallowMultipleComponent]

    public class MainMenuUI_Options : UISubController<MainMenuUI>, IUIPanelEnabler, IUIInitializer, IUIDisabler, IUIFadeInFromBottomAnimation
    {
        [SerializeField] private AudioMixer m_AudioMixer;

        /// <summary>
        /// GetVolume evaluates this curve at the slider value divided by 5.
        /// </summary>
        [SerializeField] private AnimationCurve m_VolumeCurve;

        private Slider m_MusicSlider;
        private Slider m_SfxSlider;

        private TMP_Dropdown m_ResolutionDropdown;
        private TMP_Dropdown m_LanguageDropdown;

        private Toggle m_FullscreenToggle;
        private Toggle m_PlotDamageToggle;



        #region [Unity Methods]
        /// <summary>
        /// TranslateOptions reads controls assigned in Initialize, so Initialize must run before
        /// the panel is enabled. Translating on every enable keeps the labels current after a
        /// language change.
        /// </summary>
        private void OnEnable()
        {
            // This panel appears from Bottom
            ((IUIFadeInFromBottomAnimation)this).FadeInFromBottomAnimationLocal(0.5f, Controller.PanelAnimation);

            // Translate
            TranslateOptions();
        }
        #endregion

        #region [Class Methods]
        private void TranslateOptions()
        {
            // Each control's label text lives under its parent, so the key is applied to the
            // parent's children.
            Q<Button>("ApplyBtn").TranslateChildrenText("MainMenu_Options_ApplyBtn");
            m_MusicSlider.transform.parent.TranslateChildrenText("MainMenu_Options_MusicVolume");
            m_SfxSlider.transform.parent.TranslateChildrenText("MainMenu_Options_SfxVolume");
            m_ResolutionDropdown.transform.parent.TranslateChildrenText("MainMenu_Options_ResolutionIndex");
            m_LanguageDropdown.transform.parent.TranslateChildrenText("MainMenu_Options_LanguageIndex");
            m_FullscreenToggle.transform.parent.TranslateChildrenText("MainMenu_Options_FullscreenToggle");
            m_PlotDamageToggle.transform.parent.TranslateChildrenText("MainMenu_Options_PlotDamageToggle");
        }
        #endregion

        #region [Initializer Method]
        public void Initialize()
        {
            // ----------------- UIs -----------------
            Button apply = Q<Button>("ApplyBtn");
            apply.Link(OnApplyBtn);
            apply.SetClickSFX("UI_ButtonClick");
            apply.SetHoverSFX("UI_ButtonHover");

            // Each control is found through the GameObject of the Image with the matching name.
            m_MusicSlider = Q<Slider>(Q<Image>("MusicVolume").gameObject);
            m_SfxSlider = Q<Slider>(Q<Image>("SfxVolume").gameObject);

            m_ResolutionDropdown = Q<TMP_Dropdown>(Q<Image>("Resolution").gameObject);
            m_LanguageDropdown = Q<TMP_Dropdown>(Q<Image>("Language").gameObject);

            m_FullscreenToggle = Q<Toggle>(Q<Image>("Fullscreen").gameObject);
            m_PlotDamageToggle = Q<Toggle>(Q<Image>("PlotDamage").gameObject);

            // These listeners apply changes live. Apply only persists the values and closes the
            // panel.
            m_MusicSlider.onValueChanged.AddListener(ApplyMusicVolume);
            m_SfxSlider.onValueChanged.AddListener(ApplySfxVolume);

            m_LanguageDropdown.onValueChanged.AddListener(ApplyLanguage);
            m_PlotDamageToggle.onValueChanged.AddListener(ApplyPlotDamage);

            // Hide resolution and fullscreen options
            m_ResolutionDropdown.transform.parent.gameObject.SetActive(false);
            m_FullscreenToggle.transform.parent.gameObject.SetActive(false);

            // The options must exist before LoadSettings, which matches the saved language against
            // the dropdown's option text.
            AddDropdownOptions();


            LoadSettings();
        }

        /// <summary>
        /// Removes exactly the listeners that Initialize added, so re-initializing doesn't leave
        /// handlers attached twice.
        /// </summary>
        public void OnParentDisabled()
        {
            Q<Button>("ApplyBtn").onClick.RemoveListener(OnApplyBtn);

            m_MusicSlider.onValueChanged.RemoveListener(ApplyMusicVolume);
            m_SfxSlider.onValueChanged.RemoveListener(ApplySfxVolume);

            m_LanguageDropdown.onValueChanged.RemoveListener(ApplyLanguage);
            m_PlotDamageToggle.onValueChanged.RemoveListener(ApplyPlotDamage);
        }
        #endregion

        #region [Local Methods]
        private void OnApplyBtn()
        {
            SaveValues();

            this.EnableUI<MainMenuUI_Main>();
            this.DisableUI<MainMenuUI_Options>();
        }

        private void AddDropdownOptions()
        {
            m_ResolutionDropdown.ClearOptions();
            Screen.resolutions.ForEach(resolution =>
            {
                // Each resolution becomes text such as 1920x1080 @60Hz, in the order that
                // Screen.resolutions returns them.
                m_ResolutionDropdown.options.Add(new TMP_Dropdown.OptionData(string.Format("{0}x{1} @{2}Hz", resolution.width,
                                                                                                            resolution.height,
                                                                                                            resolution.refreshRate)));
            });

            m_LanguageDropdown.ClearOptions();
            LocalizationManager.GetAllLanguages().ForEach(language =>
            {
                m_LanguageDropdown.options.Add(new TMP_Dropdown.OptionData(language));
            });
        }

        /// <summary>
        /// The language isn't stored here; ApplyLanguage writes and saves it when the dropdown
        /// changes.
        /// </summary>
        private void SaveValues()
        {
            SaveSettings settings = SaveSettings.Instance;

            settings.OPTIONS_MUSIC_SLIDER_VALUE = m_MusicSlider.value;
            settings.OPTIONS_SFX_SLIDER_VALUE = m_SfxSlider.value;

            settings.OPTIONS_RESOLUTION_DROPDOWN_VALUE = m_ResolutionDropdown.value;

            settings.OPTIONS_FULLSCREEN_TOGGLE_VALUE = m_FullscreenToggle.isOn;

            settings.OPTIONS_SHOW_PLOT_DAMAGE_TOGGLE_VALUE = m_PlotDamageToggle.isOn;

            Save.Settings();
            Debug.Log("Settings Saved!");
        }

        private void LoadSettings()
        {
            SaveSettings settings = SaveSettings.Instance;

            // The slider and toggle listeners are already attached, so setting a value that
            // differs from the current one fires them. A changed dropdown value likewise fires
            // ApplyLanguage, which saves again.
            m_MusicSlider.value = settings.OPTIONS_MUSIC_SLIDER_VALUE;
            m_SfxSlider.value = settings.OPTIONS_SFX_SLIDER_VALUE;

            m_ResolutionDropdown.value = settings.OPTIONS_RESOLUTION_DROPDOWN_VALUE;

            for (int lang = 0; lang < m_LanguageDropdown.options.Count; lang++)
            {
                string language = m_LanguageDropdown.options[lang].text;
                // The key is the option text before its first space; for example, an option
                // reading "English US" gives "English". That key is compared with the saved
                // LOCALIZATION_LANGUAGE, and the first match wins. With no match, the dropdown
                // keeps its current value.
                string key = language.Remove(language.IndexOf(" "));

                if (key == settings.LOCALIZATION_LANGUAGE)
                {
                    m_LanguageDropdown.value = lang;
                    break;
                }
            }

            m_FullscreenToggle.isOn = settings.OPTIONS_FULLSCREEN_TOGGLE_VALUE;
            m_PlotDamageToggle.isOn = settings.OPTIONS_SHOW_PLOT_DAMAGE_TOGGLE_VALUE;


            // Apparently, sliders are trigger (within unity's inspector) before the start routine, by that logic
            // here is solved so the sliders does get trigger on bootup to set their correct values in audio mixer.
            Routine.Play("ApplyMixerProperties", Routinef.Invoke(() =>
            {
                ApplyMusicVolume(m_MusicSlider.value);
                ApplySfxVolume(m_SfxSlider.value);
            }, Time.deltaTime));
        }

        /// <summary>
        /// Maps the curve's 0 to 1 output linearly onto -80 to 0. For example, a slider value of
        /// 2.5 evaluates the curve at 0.5, and if the curve returns 0.5 the mixer gets -40.
        /// </summary>
        private float GetVolume(float volume) => m_VolumeCurve.Evaluate(volume / 5f) * 80f - 80f;

        private void ApplyMusicVolume(float volume)
        {
            m_AudioMixer.SetFloat("Music", GetVolume(volume));
        }

        private void ApplySfxVolume(float volume)
        {
            m_AudioMixer.SetFloat("Sfx", GetVolume(volume));
        }

        private void ApplyResolution(int index)
        {
            Screen.resolutions[index].Set();
        }

        /// <summary>
        /// Stores the text before the first space as the language key and switches the game
        /// language. It then re-translates this panel and saves at once, so the choice persists
        /// even if Apply is never pressed.
        /// </summary>
        private void ApplyLanguage(int index)
        {
            SaveSettings settings = SaveSettings.Instance;

            string language = m_LanguageDropdown.options[index].text;

            string key = language.Remove(language.IndexOf(" "));
            settings.LOCALIZATION_LANGUAGE = key;

            Game.SetGameLanguage();

            // Translate
            TranslateOptions();
            Save.Settings();
        }

        private void ApplyFullscreen(bool value)
        {
            Screen.fullScreen = value;
        }

        private void ApplyPlotDamage(bool value)
        {
            // Only the in-memory setting changes here. It is written to disk when Apply saves, or
            // when any other call to Save.Settings runs.
            SaveSettings settings = SaveSettings.Instance;
            settings.OPTIONS_SHOW_PLOT_DAMAGE_TOGGLE_VALUE = value;
        }
        #endregion
    }
}
