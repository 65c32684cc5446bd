/*
 * Runs the in-game pause menu and its options screen. Initialize wires the buttons, sliders,
 * dropdowns and toggles, fills the dropdowns, loads the stored settings into the controls and
 * translates the labels, then hides the menu. Show and Hide flip the static PauseMenuOnScreen,
 * fire OnPause and show or hide the holder, with a fade-in on showing; SwitchVisibility, driven by
 * the menu input in Update, toggles between them. Volume, language and plot-damage changes take
 * effect as the controls move, while Apply copies every control into SaveSettings and saves it.
 * The resolution and fullscreen rows are hidden, yet their values are still loaded and saved.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Core.Extensions;
using GameplayInterface;
using Core.UI;
using TMPro;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.Audio;
using I2.Loc;

namespace Core
{
    /// <summary>
    /// Declares no members of its own, so whatever it does comes from
    /// UISubController&lt;GameplayUI&gt;.
    /// </summary>
    public class GameplayUI_PauseGameView : UISubController<GameplayUI>
    {
    }

    public class GameplayUI_PauseMenu : UISubController<GameplayUI>, IUIPanelEnabler, IUIInitializer, IUIFadeInFromBottomAnimation
    {
        /// <summary>
        /// Invoked by both Show and Hide once PauseMenuOnScreen is set, so listeners get a call on
        /// pausing and on resuming and must read PauseMenuOnScreen to tell which.
        /// </summary>
        public static System.Action OnPause { get; set; }

        /// <summary>
        /// Needs exposed parameters named Music and Sfx, which the two volume setters write.
        /// </summary>
        [SerializeField] AudioMixer m_AudioMixer;
        /// <summary>
        /// GetVolume evaluates this curve at the slider value divided by 5 and scales the output to
        /// the mixer range.
        /// </summary>
        [SerializeField] AnimationCurve m_VolumeCurve;
        Slider m_MusicSlider, m_SfxSlider;
        TMP_Dropdown m_ResolutionDropdown, m_LanguageDropdown;
        Toggle m_FullscreenToggle, m_PlotDamageToggle;

        /// <summary>
        /// Set on the first main-menu click so that further clicks cannot start a second scene
        /// load; nothing here clears it.
        /// </summary>
        bool m_LoadingMenu;
        CanvasGroup m_HolderGroup;

        GameObject m_MainPanel, m_OptionsPanel;
        /// <summary>
        /// Static, so it survives the scene change; OnMenuBtn clears it when the main menu load
        /// completes.
        /// </summary>
        public static bool PauseMenuOnScreen { get; private set; } = false;

        public void Initialize()
        {
            Button resumeBtn = Q<Button>("ResumeBtn"),
                optionsBtn = Q<Button>("OptionsBtn"),
                menuBtn = Q<Button>("MenuBtn"),
                steamBtn = Q<Button>("SteamBtn"),
                applyBtn = Q<Button>("ApplyBtn");

            resumeBtn.onClick.AddListener(OnResumeBtn);
            optionsBtn.onClick.AddListener(OnOptionsBtn);
            menuBtn.onClick.AddListener(OnMenuBtn);
            ButtonExtentions.Link(steamBtn, OnSteamBtn);
            applyBtn.onClick.AddListener(OnApplyBtn);

            m_MusicSlider = Q<Slider>(Q<Image>("MusicVolume").gameObject);
            m_SfxSlider = Q<Slider>(Q<Image>("SfxVolume").gameObject);

            m_ResolutionDropdown = Q<TMP_Dropdown>(Q<Image>("Resolution").gameObject);
            m_LanguageDropdown = Q<TMP_Dropdown>(Q<Image>("Language").gameObject);
            m_FullscreenToggle = Q<Toggle>(Q<Image>("Fullscreen").gameObject);
            m_PlotDamageToggle = Q<Toggle>(Q<Image>("PlotDamage").gameObject);

            // Because these listeners are added before LoadSettings, assigning the stored values
            // there fires them whenever a value changes. For example, a different language index
            // runs ApplyLanguage, which saves and retranslates.
            m_MusicSlider.onValueChanged.AddListener(ApplyMusicVolume);
            m_SfxSlider.onValueChanged.AddListener(ApplySfxVolume);

            m_LanguageDropdown.onValueChanged.AddListener(ApplyLanguage);
            m_PlotDamageToggle.onValueChanged.AddListener(ApplyPlotDamage);

            // Hides the rows that hold the resolution dropdown and the fullscreen toggle, but
            // those controls still get options, loaded values and saving.
            m_ResolutionDropdown.transform.parent.gameObject.SetActive(false);
            m_FullscreenToggle.transform.parent.gameObject.SetActive(false);

            // The order matters: the dropdowns need their options before LoadSettings selects an
            // index, and Translate reads the control fields assigned above.
            AddDropdownOptions();
            LoadSettings();
            Translate();

            m_MainPanel = Q("Main");
            m_OptionsPanel = Q("Options");
            // Hide uses m_HolderGroup, so these lookups must come first; EnableUI followed by Hide
            // leaves the panel enabled with the holder off and PauseMenuOnScreen false.
            m_HolderGroup = Q<CanvasGroup>("Holder");

            EnableUI<GameplayUI_PauseMenu>();
            Hide();
        }

        /// <summary>
        /// Opens an external store page through Application.OpenURL.
        /// </summary>
        void OnSteamBtn() => Application.OpenURL("https://store.steampowered.com/app/2784470/9_Kings");

        void Translate()
        {
            // Looks the buttons up again by name instead of keeping them from Initialize;
            // ApplyLanguage calls this again after every language change.
            Button
                resumeBtn = Q<Button>("ResumeBtn"),
                optionsBtn = Q<Button>("OptionsBtn"),
                menuBtn = Q<Button>("MenuBtn"),
                applyBtn = Q<Button>("ApplyBtn");

            applyBtn.TranslateChildrenText("MainMenu_Options_ApplyBtn");

            m_MusicSlider.transform.parent.TranslateChildrenText("MainMenu_Options_MusicVolume");
            m_SfxSlider.transform.parent.TranslateChildrenText("MainMenu_Options_SfxVolume");
            m_ResolutionDropdown.transform.parent.TranslateChildrenText("MainMenu_Options_ResolutionIndex");
            m_LanguageDropdown.transform.parent.TranslateChildrenText("MainMenu_Options_LanguageIndex");
            m_FullscreenToggle.transform.parent.TranslateChildrenText("MainMenu_Options_FullscreenToggle");
            m_PlotDamageToggle.transform.parent.TranslateChildrenText("MainMenu_Options_PlotDamageToggle");

            resumeBtn.TranslateChildrenText("PauseMenu_ResumeBtn");
            optionsBtn.TranslateChildrenText("MainMenu_Main_Options");
            menuBtn.TranslateChildrenText("PauseMenu_MenuBtn");
            applyBtn.TranslateChildrenText("MainMenu_Options_ApplyBtn");
        }

        void Update()
        {
            // The same input both opens and closes the menu.
            if (Input.Menu.IsDown)
                SwitchVisibility();
        }

        public void SwitchVisibility()
        {
            if (PauseMenuOnScreen)
                Hide();
            else
                Show();
        }

        public void Show()
        {
            // The fade starts only on a real transition, so calling Show while the menu is already
            // open, as OnApplyBtn does, skips the fade and just returns to the main panel.
            if (!PauseMenuOnScreen)
                Routine.Play("FadePauseMenu", FadeInRoutine(), this);

            PauseMenuOnScreen = true;
            OnPause?.Invoke();
            m_HolderGroup.gameObject.SetActive(true);
            // Clears the EventSystem's current selection when the menu opens.
            EventSystem.current.SetSelectedGameObject(null);

            m_MainPanel.SetActive(true);
            m_OptionsPanel.SetActive(false);
        }
        public void Hide()
        {
            // Stops any fade still running; the holder is turned off anyway, and the next fade
            // restarts alpha at 0.
            Routine.Stop("FadePauseMenu", this);
            PauseMenuOnScreen = false;
            OnPause?.Invoke();
            m_HolderGroup.gameObject.SetActive(false);
        }
        public void OnResumeBtn() => Hide();
        public void OnMenuBtn()
        {
            if (m_LoadingMenu) return;
            m_LoadingMenu = true;
            // Loading the main menu does not go through Hide, so the complete callback resets the
            // static flag, which would otherwise carry into the next scene as true.
            Scene.Begin("MainMenu").SetStyle(LoadStyle.AfterTransition)
                .SetTransition(TransitionStyle.Fade, Color.black)
                .SetCompleteEvent(() => PauseMenuOnScreen = false)
                .Load();
        }
        void OnOptionsBtn()
        {
            m_MainPanel.SetActive(false);
            m_OptionsPanel.SetActive(true);
        }
        void OnApplyBtn()
        {
            SaveValues();
            // Because the menu is already open, Show does not fade again; it switches back from
            // the options panel to the main panel.
            Show();
        }

        void AddDropdownOptions()
        {
            m_ResolutionDropdown.ClearOptions();
            // Each option reads like "1920x1080 @60Hz", and its index matches Screen.resolutions;
            // that index is what OPTIONS_RESOLUTION_DROPDOWN_VALUE stores.
            Screen.resolutions.ForEach((Resolution resolution) => m_ResolutionDropdown.options.Add(new TMP_Dropdown.OptionData(resolution.width + "x" + resolution.height + " @" + resolution.refreshRate + "Hz")));

            m_LanguageDropdown.ClearOptions();
            // The option text comes straight from LocalizationManager.GetAllLanguages, and
            // LoadSettings and ApplyLanguage both cut it at its first space.
            LocalizationManager.GetAllLanguages().ForEach((string language) => m_LanguageDropdown.options.Add(new TMP_Dropdown.OptionData(language)));
        }
        void SaveValues()
        {
            SaveSettings settings = SaveSettings.Instance;
            // Volume, language and plot damage are already live through their handlers; this
            // copies every control into SaveSettings and persists them through Save.Settings.
            settings.OPTIONS_MUSIC_SLIDER_VALUE = m_MusicSlider.value;
            settings.OPTIONS_SFX_SLIDER_VALUE = m_SfxSlider.value;
            settings.OPTIONS_RESOLUTION_DROPDOWN_VALUE = m_ResolutionDropdown.value;
            settings.OPTIONS_FULLSCREEN_TOGGLE_VALUE = m_FullscreenToggle.isOn;
            settings.OPTIONS_SHOW_PLOT_DAMAGE_TOGGLE_VALUE = m_PlotDamageToggle.isOn;

            Save.Settings();

            Debug.Log("Settings Saved!");
        }
        void LoadSettings()
        {
            SaveSettings settings = SaveSettings.Instance;
            m_MusicSlider.value = settings.OPTIONS_MUSIC_SLIDER_VALUE;
            m_SfxSlider.value = settings.OPTIONS_SFX_SLIDER_VALUE;
            m_ResolutionDropdown.value = settings.OPTIONS_RESOLUTION_DROPDOWN_VALUE;

            for (int i = 0; i < m_LanguageDropdown.options.Count; i++)
            {
                string language = m_LanguageDropdown.options[i].text;
                // The stored language is the text before the first space, so an option "ab cd"
                // matches "ab". The loop stops at the first match, and with no match the dropdown
                // keeps its current index.
                string result = language.Substring(0, language.IndexOf(" "));
                if (result == settings.LOCALIZATION_LANGUAGE)
                {
                    m_LanguageDropdown.value = i;
                    break;
                }
            }

            m_FullscreenToggle.isOn = settings.OPTIONS_FULLSCREEN_TOGGLE_VALUE;
            m_PlotDamageToggle.isOn = settings.OPTIONS_SHOW_PLOT_DAMAGE_TOGGLE_VALUE;

            // Sets the mixer from the loaded slider values through a routine delayed by
            // Time.deltaTime. This pass runs even when assigning the sliders fired no listener
            // because the value was unchanged.
            IEnumerator enumerator = Routinef.Invoke(() =>
            {
                ApplyMusicVolume(m_MusicSlider.value);
                ApplySfxVolume(m_SfxSlider.value);
            }, Time.deltaTime);

            Routine.Play("ApplyMixerProperties", enumerator);
        }

        /// <summary>
        /// The slider value divided by 5 picks a point on the curve, and its output is mapped
        /// linearly: an output of 1 gives 0, 0.5 gives -40 and 0 gives -80.
        /// </summary>
        float GetVolume(float volume) => (m_VolumeCurve.Evaluate(volume / 5f) * 80f) - 80f;

        void ApplyMusicVolume(float volume) => m_AudioMixer.SetFloat("Music", GetVolume(volume));
        void ApplySfxVolume(float volume) => m_AudioMixer.SetFloat("Sfx", GetVolume(volume));

        void ApplyResolution(int index) => Screen.resolutions[index].Set();

        void ApplyLanguage(int index)
        {
            SaveSettings settings = SaveSettings.Instance;

            string language = m_LanguageDropdown.options[index].text;
            // Stores only the text before the first space, the same form that LoadSettings
            // compares against, then reapplies the language, retranslates the labels and saves.
            settings.LOCALIZATION_LANGUAGE = language.Substring(0, language.IndexOf(" "));

            Game.SetGameLanguage();
            Translate();
            Save.Settings();
        }

        void ApplyFullscreen(bool value) => Screen.fullScreen = value;
        /// <summary>
        /// Updates the setting as soon as the toggle changes; it is persisted by Apply or by the
        /// next Save.Settings call, such as the one after a language change.
        /// </summary>
        void ApplyPlotDamage(bool value) => SaveSettings.Instance.OPTIONS_SHOW_PLOT_DAMAGE_TOGGLE_VALUE = value;

        IEnumerator FadeInRoutine()
        {

            // Starts transparent and blocks raycasts at once, so the menu takes clicks during the
            // fade.
            m_HolderGroup.alpha = 0f;
            m_HolderGroup.blocksRaycasts = true;
            // Takes one progress value per frame from ProgressRealtime over 0.5, using
            // Controller.PanelAnimation.
            foreach (var progress in new ProgressRealtime(0.5f, Controller.PanelAnimation))
            {
                m_HolderGroup.alpha = progress;
                yield return null;
            }

            // Leaves the holder fully opaque whatever the last progress value was.
            m_HolderGroup.alpha = 1f;
        }
    }
}
