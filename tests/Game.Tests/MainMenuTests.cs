/*
 * Main menu tests run on objects built by MenuScenes. Open boots, optionally on a copied data
 * folder, builds the menu and steps until the loading panel hides. The tests cover panel switching
 * and quitting, cheat codes read back from the saved settings, the random custom phrase, the
 * update panel, and the options in both the main and the pause menus. TwoLanguages and
 * ApplyAtOnceAndSave serve the options test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Core;
using GameplayInterface;
using MainMenuUI;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.MenuScenes;
using Menu = MainMenuUI.MainMenuUI;

namespace Game.Tests
{
    /// <summary>J10-J14: the main menu's panels, cheat codes, custom phrase, options and update panel.</summary>
    public class MainMenuTests
    {
        private static Menu Open(string dataPath = null)
        {
            Host.Boot(data: dataPath);
            Menu menu = MainMenu();
            // The loading panel stays up through the update check, and only after it hides is the
            // main panel ready.
            Until(() => !Shows<MainMenuUI_Loading>(menu));
            return menu;
        }

        [Fact]
        public void PanelsOpenAndReturnAndStartLoadsTheKingSelectionOnce()
        {
            Menu menu = Open();
            Assert.True(Shows<MainMenuUI_Main>(menu));

            Click(menu, "OptionsBtn");
            Assert.True(Shows<MainMenuUI_Options>(menu) && !Shows<MainMenuUI_Main>(menu));
            Click(menu, "ApplyBtn");
            Assert.True(Shows<MainMenuUI_Main>(menu) && !Shows<MainMenuUI_Options>(menu));

            var exit = menu.GetSubController<MainMenuUI_DoYouReallyWantToExit>();
            Click(menu, "QuitBtn");
            Assert.True(Shows<MainMenuUI_DoYouReallyWantToExit>(menu) && !Shows<MainMenuUI_Main>(menu));
            Click(exit, "ReallyWantToExit_NoBtn");
            Assert.True(Shows<MainMenuUI_Main>(menu) && !Shows<MainMenuUI_DoYouReallyWantToExit>(menu));
            bool askedToQuit = false;
            // The handler records the request and returns false, so the quit is cancelled and the
            // test process keeps running.
            Application.wantsToQuit += () => !(askedToQuit = true);
            Click(menu, "QuitBtn");
            Click(exit, "ReallyWantToExit_YesBtn");
            Assert.True(askedToQuit);

            Click(menu, "SteamBtn");
            Click(menu, "UpdateBtn");
            // The Steam and Update buttons each open one URL.
            Assert.Equal(2, Player.OpenedUrls.Count);

            int loads = 0;
            float cover = 0f;
            // Counts scene loads and records the GUI alpha at the moment of each load, which is
            // the fade cover.
            SceneManager.sceneLoaded += (scene, mode) => (loads, cover) = (loads + 1, GUI.color.a);
            Click(menu, "StartBtn");
            // The second Start click must not load again. There must be one load, made under a
            // nearly opaque cover, and the cover must be clear again 3 s later.
            Click(menu, "StartBtn");
            Player.Run(3f);
            Assert.Equal(("KingSelection", 1, true, 0f), (SceneManager.GetActiveScene().name, loads, cover > 0.9f, GUI.color.a));
        }
        [Fact]
        public void EachCheatCodeChangesTheSavedSettingsAndReloadsTheMenuAndOthersAreIgnored()
        {
            Menu menu = Open();
            var cheat = Q<TMP_InputField>(menu, "CheatInput");
            int loads = 0;
            SceneManager.sceneLoaded += (scene, mode) => loads++;
            // Each code is checked against the settings saved at once, on top of the codes before
            // it, so order matters: DISABLECHEATS resets what GODLIKE, WAVE12 and INFINITYMONEY
            // set.
            var codes = new (string code, Func<SaveSettings, bool> saved)[]
            {
                ("DEVCODE", s => s.KING_OF_BLOOD_UNLOCKED && s.TUTORIAL_ALREADY_PLAYED && s.DIFFICULTY_COUNT == 3),
                ("devclose", s => s.KING_OF_NOTHING_UNLOCKED && !s.KING_OF_BLOOD_UNLOCKED && !s.TUTORIAL_ALREADY_PLAYED && s.DIFFICULTY_COUNT == 1),
                ("GODLIKE", s => s.GODLIKE_CHEAT_ENABLED),
                ("WAVE12", s => s.START_WAVE == 11),
                ("WAVE00", s => s.START_WAVE == 11),
                ("WAVEx1", s => s.START_WAVE == 11),
                ("SKIPTUTORIAL", s => s.TUTORIAL_ALREADY_PLAYED),
                ("INFINITYMONEY", s => s.START_COINS == int.MaxValue),
                ("SHOWFPST", s => s.SHOW_FPS),
                ("SHOWFPSF", s => !s.SHOW_FPS),
                ("DISABLECHEATS", s => !s.GODLIKE_CHEAT_ENABLED && s.START_WAVE == 0 && s.START_COINS == 0),
            };
            foreach (var (code, saved) in codes)
            {
                cheat.text = code;
                Assert.True(saved(Save.LoadSettings()), code);
            }
            Player.Step(1f / 60f);
            // Nine of the eleven codes are accepted and each reloads MainMenu; the two ignored
            // ones load nothing.
            Assert.Equal(("MainMenu", 9), (SceneManager.GetActiveScene().name, loads));
        }

        [Fact]
        public void TheCustomPhraseShowsEachStatisticOrTheDefaultWhenItIsZeroOrThereIsNoHighScoreYet()
        {
            Host.Boot();
            SaveSettings settings = SaveSettings.Instance;
            (settings.GAMES_PLAYED, settings.MAX_TIME_IN_GAME, settings.TOTAL_TIME_IN_GAME, settings.TOTAL_COINS) = (4, 3725, 90061, 250);
            var main = MainMenu().GetSubController<MainMenuUI_Main>();
            var phrase = Q<TMP_Text>(main, "CustomPhrase");
            var seen = new SortedSet<string> { phrase.text };
            // Two hundred random draws per pass make it very likely that each possible phrase is
            // seen at least once.
            void Draw()
            {
                for (int i = 0; i < 200; i++)
                {
                    main.RandomizeCustomPhrase();
                    seen.Add(phrase.text);
                }
            }
            Draw();
            // With no high score yet, no "Best wave" phrase is ever drawn.
            Assert.DoesNotContain(seen, text => text.StartsWith("Best wave"));
            settings.HighScore = new GameContainer { Wave = 7 };
            Draw();
            Assert.Equal(new SortedSet<string> { "4 games played", "Best wave: 7", "Longest reign: 62:05", "Time played: 25:01:01",
                "250 coins earned", "Long live the king!" }, seen);
        }

        [Fact]
        public void TheUpdatePanelOpensTheUpdatePageOnYesAndGoesOnToTheMainPanel()
        {
            Menu menu = Open();
            // The check finds no update with no network; the loading panel shows an update so.
            menu.EnableUI<MainMenuUI_Main>(false);
            menu.EnableUI<MainMenuUI_UpdateAvailable>(true);
            Assert.True(Shows<MainMenuUI_UpdateAvailable>(menu) && !Shows<MainMenuUI_Main>(menu));
            // Yes opens the update page once and returns to the main panel.
            Click(menu.GetSubController<MainMenuUI_UpdateAvailable>(), "ReallyWantToExit_YesBtn");
            Assert.Single(Player.OpenedUrls);
            Assert.True(Shows<MainMenuUI_Main>(menu) && !Shows<MainMenuUI_UpdateAvailable>(menu));
        }
        /// <summary>A copy of the game's data whose term table has a second language.</summary>
        private static string TwoLanguages()
        {
            // Each call makes a fresh random folder under the temp path, so each boot gets its own
            // data.
            string data = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Files keep their paths relative to the data path, so the copy has the same layout
            // under Resources.
            foreach (string file in Directory.GetFiles(Path.Combine(Player.FindDataPath(), "Resources"), "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(data, Path.GetRelativePath(Player.FindDataPath(), file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            string table = Path.Combine(data, "Resources", "I2Languages.tsv");
            // The header row, which starts with "Term\t", gains the language column "es
            // (Español)", and every other row gains the text "ES". Every term therefore reads "ES"
            // once that language is chosen.
            File.WriteAllLines(table, Array.ConvertAll(File.ReadAllLines(table), row => row + "\t" + (row.StartsWith("Term\t") ? "es (Español)" : "ES")));
            return data;
        }

        /// <summary>The volumes and language apply at once (the language is saved), the rest once Apply saves.</summary>
        private static void ApplyAtOnceAndSave(Component options)
        {
            // One frame lets the panel load its values: music at 0 dB and plot damage switched on.
            Player.Step(1f / 60f);
            var mixer = Resources.Load<AudioMixer>("Audio/Mixer");
            Toggle plotDamage = Q<Image>(options, "PlotDamage").GetComponentInChildren<Toggle>();
            Assert.True(mixer.GetFloat("Music", out float music) && music == 0f && plotDamage.isOn);

            Q<Image>(options, "MusicVolume").GetComponentInChildren<Slider>().value = 2.5f;
            Q<Image>(options, "SfxVolume").GetComponentInChildren<Slider>().value = 0f;
            Q<Image>(options, "Language").GetComponentInChildren<TMP_Dropdown>().value = 1;
            plotDamage.isOn = false;
            mixer.GetFloat("Music", out music);
            mixer.GetFloat("Sfx", out float sfx);
            // On the 0 to 5 slider, halfway gives -40 on the mixer and zero gives -80. The second
            // language applies at once, so the Apply label turns into "ES".
            Assert.Equal((-40f, -80f, "es (Español)", "ES"), (music, sfx, I2.Loc.LocalizationManager.CurrentLanguage, Q<Button>(options, "ApplyBtn").GetComponentInChildren<TMP_Text>().text));
            // The language is saved at once as "es", while the plot damage toggle still reads as
            // on in the save until Apply.
            Assert.Equal(("es", true), (Save.LoadSettings().LOCALIZATION_LANGUAGE, Save.LoadSettings().OPTIONS_SHOW_PLOT_DAMAGE_TOGGLE_VALUE));

            Click(options, "ApplyBtn");
            SaveSettings saved = Save.LoadSettings();
            // Apply is what saves the slider values and the toggle.
            Assert.Equal((2.5f, 0f, false), (saved.OPTIONS_MUSIC_SLIDER_VALUE, saved.OPTIONS_SFX_SLIDER_VALUE, saved.OPTIONS_SHOW_PLOT_DAMAGE_TOGGLE_VALUE));
        }

        [Fact]
        public void OptionsOfTheMainAndPauseMenusApplyAtOnceAndApplySavesThem()
        {
            Menu menu = Open(TwoLanguages());
            Click(menu, "OptionsBtn");
            ApplyAtOnceAndSave(menu.GetSubController<MainMenuUI_Options>());
            Assert.True(Shows<MainMenuUI_Main>(menu) && !Shows<MainMenuUI_Options>(menu));

            // The second boot goes straight into Gameplay on its own data copy. Host.Boot has just
            // run, so the HUD is built with boot off.
            Host.Boot(first: "Gameplay", data: TwoLanguages());
            GameplayHud.Build(boot: false);
            var pause = GameplayUI.Instance.GetSubController<GameplayUI_PauseMenu>();
            pause.Show();
            Click(pause, "OptionsBtn");
            ApplyAtOnceAndSave(pause);
            // After Apply the pause menu stays on screen and is back on its main panel.
            Assert.True(GameplayUI_PauseMenu.PauseMenuOnScreen && Q<Transform>(pause, "Main").gameObject.activeSelf && !Q<Transform>(pause, "Options").gameObject.activeSelf);
        }
    }
}
