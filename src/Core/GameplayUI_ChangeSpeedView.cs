/*
 * Controls the gameplay speed bar. Three buttons pick Normal, Fast or SuperFast, and a fourth
 * button toggles the pause menu. Initialize finds the buttons, wires their clicks and sounds,
 * resets the static FastingForward to Normal and reads the saved preferred speed. Start then
 * applies that preference, so it must run after Initialize. Every speed change goes through
 * EnableFastingForward, which stores the value, passes stage 3 to the tutorial and calls
 * Game.UpdateSpeed, while the Set*Speed methods also record the preference and light a single
 * Selected marker.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Core.Extensions;
using static Core.ButtonExtentions;
using GameplayInterface;
using Core.UI;

namespace Core
{
    public class GameplayUI_ChangeSpeedView : UISubController<GameplayUI>, IUIPanelEnabler, IUIInitializer, IUIDisabler, IUIFadeInFromBottomAnimation
    {
        /// <summary>
        /// Static, so other code can read the current speed without a reference to this view; it is
        /// written only by Initialize and EnableFastingForward.
        /// </summary>
        public static Speed FastingForward { get; private set; }
        public enum Speed { Normal, Fast, SuperFast }
        /// <summary>
        /// Speed that SetSpeedAsPreferred restores. It is seeded from SaveSettings in Initialize
        /// and replaced by every Set*Speed call or by SetPreferred, and it is never written back to
        /// SaveSettings here.
        /// </summary>
        private Speed m_PreferredFastingForward;

        Button m_PauseGameBtn, m_NormalButton, m_FastButton, m_SuperFastButton;

        public void Initialize()
        {
            // Resets the static speed first, since the static outlives this instance;
            // Game.UpdateSpeed then runs at Normal until Start applies the saved preference.
            FastingForward = Speed.Normal;
            Game.UpdateSpeed();

            m_NormalButton = Q<Button>("NormalSpeedBtn");
            SelectOnHover(m_NormalButton);
            m_NormalButton.Link(SetNormalSpeed);
            // All Selected markers start hidden, and the Set*Speed call in Start turns exactly one
            // back on.
            m_NormalButton.QChilds<Image>("Selected").gameObject.SetActive(false);
            Audio.LinkClickSFX("UI_ButtonClick", m_NormalButton);
            Audio.LinkHoverSFX("UI_ButtonHover", m_NormalButton);

            m_FastButton = Q<Button>("FastSpeedBtn");
            SelectOnHover(m_FastButton);
            m_FastButton.Link(SetFastSpeed);
            m_FastButton.QChilds<Image>("Selected").gameObject.SetActive(false);
            Audio.LinkClickSFX("UI_ButtonClick", m_FastButton);
            Audio.LinkHoverSFX("UI_ButtonHover", m_FastButton);

            m_SuperFastButton = Q<Button>("SuperFastSpeedBtn");
            SelectOnHover(m_SuperFastButton);
            m_SuperFastButton.Link(SetSuperFastSpeed);
            m_SuperFastButton.QChilds<Image>("Selected").gameObject.SetActive(false);
            Audio.LinkClickSFX("UI_ButtonClick", m_SuperFastButton);
            Audio.LinkHoverSFX("UI_ButtonHover", m_SuperFastButton);

            m_PauseGameBtn = Q<Button>("PauseGameBtn");
            SelectOnHover(m_PauseGameBtn);
            m_PauseGameBtn.Link(PauseGameBtn_Clicked);
            Audio.LinkClickSFX("UI_ButtonClick", m_PauseGameBtn);
            Audio.LinkHoverSFX("UI_ButtonHover", m_PauseGameBtn);

            m_PreferredFastingForward = SaveSettings.Instance.PREFERRED_GAMEPLAY_SPEED;
            Wave.Begin += OnWaveStart;
        }

        void Start()
        {
            // A saved value outside the enum, such as (Speed)5, falls to default and gives Normal.
            switch (m_PreferredFastingForward)
            {
                case Speed.Normal:
                    SetNormalSpeed();
                    break;
                case Speed.Fast:
                    SetFastSpeed();
                    break;
                case Speed.SuperFast:
                    SetSuperFastSpeed();
                    break;
                default:
                    SetNormalSpeed();
                    break;
            }

            // The speed is applied before this check, so during the tutorial the speed still
            // follows the preference; only the three speed buttons are hidden, and the pause
            // button stays visible.
            if (!GameplayUI.Instance.GetSubController<GameplayUI_Tutorial>().IsPlaying)
                return;

            m_NormalButton.gameObject.SetActive(false);
            m_FastButton.gameObject.SetActive(false);
            m_SuperFastButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Removes the links and the Wave.Begin handler made in Initialize.
        /// </summary>
        public void OnParentDisabled()
        {
            Wave.Begin -= OnWaveStart;
            m_NormalButton.Unlink(SetNormalSpeed);
            m_FastButton.Unlink(SetFastSpeed);
            m_SuperFastButton.Unlink(SetSuperFastSpeed);
            m_PauseGameBtn.Unlink(PauseGameBtn_Clicked);
        }

        public void Show() => EnableUI<GameplayUI_ChangeSpeedView>(true);
        public void Hide() => EnableUI<GameplayUI_ChangeSpeedView>(false);

        void OnWaveStart(WaveType type)
        {
            GameplayUI_Tutorial tutorial = GameplayUI.Instance.GetSubController<GameplayUI_Tutorial>();
            // This is the only place in this view that shows the speed buttons again after Start
            // hid them; a wave starting at any other tutorial stage leaves them hidden.
            if (tutorial.IsPlaying && tutorial.LastStage == 2)
            {
                m_NormalButton.gameObject.SetActive(true);
                m_FastButton.gameObject.SetActive(true);
                m_SuperFastButton.gameObject.SetActive(true);
            }
        }

        public void SetNormalSpeed()
        {
            EnableFastingForward(Speed.Normal);
            // Copies the value just set, so the preference follows the last button pressed; the
            // other two setters do the same.
            m_PreferredFastingForward = FastingForward;
            // Exactly one of the three Selected markers is left active, matching the chosen speed.
            m_NormalButton.QChilds<Image>("Selected").gameObject.SetActive(true);
            m_FastButton.QChilds<Image>("Selected").gameObject.SetActive(false);
            m_SuperFastButton.QChilds<Image>("Selected").gameObject.SetActive(false);
        }

        public void SetFastSpeed()
        {
            EnableFastingForward(Speed.Fast);
            m_PreferredFastingForward = FastingForward;
            m_NormalButton.QChilds<Image>("Selected").gameObject.SetActive(false);
            m_FastButton.QChilds<Image>("Selected").gameObject.SetActive(true);
            m_SuperFastButton.QChilds<Image>("Selected").gameObject.SetActive(false);
        }

        public void SetSuperFastSpeed()
        {
            EnableFastingForward(Speed.SuperFast);
            m_PreferredFastingForward = FastingForward;
            m_NormalButton.QChilds<Image>("Selected").gameObject.SetActive(false);
            m_FastButton.QChilds<Image>("Selected").gameObject.SetActive(false);
            m_SuperFastButton.QChilds<Image>("Selected").gameObject.SetActive(true);
        }

        void PauseGameBtn_Clicked()
        {
            GameplayUI.Instance.GetSubController<GameplayUI_PauseMenu>().SwitchVisibility();
        }

        /// <summary>
        /// Sets the speed without touching the Selected markers or the preference, so callers such
        /// as SetSpeedAsPreferred leave the markers as the last Set*Speed call drew them.
        /// </summary>
        public void EnableFastingForward(Speed value)
        {
            FastingForward = value;

            // Runs on every speed change, including the one made in Start, so HideIfOnStage(3) is
            // called each time.
            GameplayInterface.GameplayUI.Instance.GetSubController<GameplayInterface.GameplayUI_Tutorial>().HideIfOnStage(3);
            Game.UpdateSpeed();
        }

        public void SetSpeedAsPreferred()
        {
            EnableFastingForward(m_PreferredFastingForward);
        }

        /// <summary>
        /// Changes only the stored preference, and the running speed stays as it is. For example,
        /// at Fast, SetPreferred(Normal) followed by SetSpeedAsPreferred switches to Normal while
        /// the Fast marker stays lit.
        /// </summary>
        public void SetPreferred(Speed enabled)
        {
            m_PreferredFastingForward = enabled;
        }
    }
}
