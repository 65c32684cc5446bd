/*
 * Drives a booted gameplay scene through a wave by clicking the speed view's buttons and the pause
 * menu and pressing Escape. It checks Time.timeScale, the static pause flag and its event, and the
 * return to MainMenu. Each click or key press is followed by a frame step before its result is
 * read.
 */
using Core;
using Core.Kingdoms;
using GameplayInterface;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.MenuScenes;

namespace Game.Tests
{
    /// <summary>J21: the speed buttons and the pause menu over a running wave.</summary>
    public class SpeedPauseTests
    {
        /// <summary>
        /// Clicks a button by name, then steps one frame so the change is applied before
        /// Time.timeScale is read.
        /// </summary>
        private static float ScaleAfter(Component view, string button)
        {
            Click(view, button);
            Player.Step(1f / 30f);
            return Time.timeScale;
        }

        /// <summary>
        /// Presses and releases Escape with a frame after each, so the input sees one complete
        /// press and release.
        /// </summary>
        private static void PressMenu()
        {
            Keyboard.current["escape"].Set(1);
            Player.Step(1f / 30f);
            Keyboard.current["escape"].Set(0);
            Player.Step(1f / 30f);
        }

        [Fact]
        public void SpeedButtonsSetTheWavesTimeScaleAndTheMenuKeyPausesItUntilResumedOrLeft()
        {
            GameplayScene.Boot();
            Wave.StartNewGame(0, GameplayScene.Kings, "Gameplay");
            Assert.True(GameplayScene.RunUntil(() => SceneManager.GetActiveScene().name == "Gameplay", 10));
            KingdomArea area = GameplayScene.Build();
            GameplayScene.Section(area, "_area");
            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Placing, 3));
            var speed = GameplayUI.Instance.GetSubController<GameplayUI_ChangeSpeedView>();
            var pause = GameplayUI.Instance.GetSubController<GameplayUI_PauseMenu>();

            // Out of a wave the game keeps the normal pace; the chosen speed applies once it runs.
            Assert.Equal(1f, ScaleAfter(speed, "FastSpeedBtn"));
            GameplayScene.Drag(CardUI._onHandCards[0], area.transform.position);
            Assert.True(GameplayScene.RunUntil(() => Wave.Data.Running, 3));
            Player.Step(1f / 30f);
            // The fast speed clicked before the wave is now in force, and the other two buttons
            // switch the speed directly.
            Assert.Equal((Wave.Options.FastSpeed, Wave.Options.SuperFastSpeed, Wave.Options.NormalSpeed),
                (Time.timeScale, ScaleAfter(speed, "SuperFastSpeedBtn"), ScaleAfter(speed, "NormalSpeedBtn")));

            var seen = new System.Collections.Generic.List<bool>();
            System.Action listener = () => seen.Add(GameplayUI_PauseMenu.PauseMenuOnScreen);
            // Records the flag each time OnPause fires; the listener is removed below because the
            // event is static and outlives the test.
            GameplayUI_PauseMenu.OnPause += listener;
            PressMenu();
            (float time, Vector3 enemy) = (Time.time, Wave.Enemies[0].transform.position);
            Player.Run(1f);
            // With the scale at 0, Time.time and the first enemy's position stay the same through
            // a second of stepping.
            Assert.Equal((true, 0f, time, enemy), (GameplayUI_PauseMenu.PauseMenuOnScreen, Time.timeScale, Time.time, Wave.Enemies[0].transform.position));
            Assert.Equal(1f, ScaleAfter(pause, "ResumeBtn"));
            GameplayUI_PauseMenu.OnPause -= listener;
            // The pause event's listeners read the menu's new state.
            Assert.Equal(new[] { true, false }, seen);
            Assert.False(GameplayUI_PauseMenu.PauseMenuOnScreen);

            PressMenu();
            Click(pause, "OptionsBtn");
            // Options swaps the menu's Main panel for its Options panel.
            Assert.True(Q<Transform>(pause, "Options").gameObject.activeSelf && !Q<Transform>(pause, "Main").gameObject.activeSelf);
            Click(pause, "MenuBtn");
            // Leaving through the menu loads MainMenu and clears the pause flag.
            Assert.True(GameplayScene.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && !GameplayUI_PauseMenu.PauseMenuOnScreen, 5));
        }
    }
}
