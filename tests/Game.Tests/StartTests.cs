/*
 * Boots the game host and checks the global objects, the update events and the FPS label. It also
 * checks the settings file's defaults and its save-and-load round trip.
 */
using System.Globalization;
using System.IO;
using Core;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>J01 and J02: the start through the example's boot, and the settings file.</summary>
    public class StartTests
    {
        [Fact]
        public void BootsTheGlobalObjectsAndDrivesTheGameLoop()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // Booting runs under pt-BR, with the caller's culture restored right after, and with a
            // settings file written into a fresh temporary persistent folder.
            CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
            string persistent = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(persistent);
            File.WriteAllText(Path.Combine(persistent, "SaveSettings.json"), "{\"GODLIKE_CHEAT_ENABLED\":true,\"START_WAVE\":5,\"SHOW_FPS\":true}");
            Host.Boot(persistent: persistent);
            CultureInfo.CurrentCulture = culture;
            int updates = 0, slowUpdates = 0, lateUpdates = 0;
            Core.Game.OnUpdate += () => updates++;
            Core.Game.OnSlowUpdate += () => slowUpdates++;
            Core.Game.OnLateUpdate += () => lateUpdates++;

            SceneManager.LoadScene("KingSelection");
            Time.timeScale = 0.5f;
            Player.Run(5f, 0.5f);

            foreach (string name in new[] { "Game", "Audio", "Transition" })
                Assert.Equal("DontDestroyOnLoad", GameObject.Find(name).scene.name);
            Assert.NotNull(Core.Input.Menu);
            Assert.True(Core.Game.OnScreen);
            // Ten frames of 0.5 s give 10 updates, 10 late updates and 2 slow updates, and the 0.5
            // time scale set above is back at 1.
            Assert.Equal((10, 2, 10, 1f), (updates, slowUpdates, lateUpdates, Time.timeScale));
            SaveSettings saved = Save.LoadSettings();
            // The saved settings hold pt, while the cheat and start wave no longer carry the
            // values written before boot.
            Assert.Equal(("pt", false, 0), (saved.LOCALIZATION_LANGUAGE, saved.GODLIKE_CHEAT_ENABLED, saved.START_WAVE));
            Assert.Equal("en (English)", LocalizationManager.CurrentLanguage);
            // Frames of 0.5 s show as FPS 2, and this is the only label drawn.
            Assert.Equal("FPS: 2", Assert.Single(Player.Labels));
        }

        [Fact]
        public void SettingsFileGivesDefaultsThenTheValuesWritten()
        {
            Host.Boot();
            File.Delete(Save.SettingsPath);
            // With the file deleted, each load returns the defaults.
            Assert.Equal((1, 5f, true), (Save.LoadSettings().DIFFICULTY_COUNT, Save.LoadSettings().OPTIONS_MUSIC_SLIDER_VALUE, Save.LoadSettings().KING_OF_NOTHING_UNLOCKED));

            SaveSettings.Instance.DIFFICULTY_COUNT = 3;
            SaveSettings.Instance.TOTAL_COINS = 12;
            Save.Settings();
            SaveSettings read = Save.LoadSettings();
            // Values set on the instance come back after Save.Settings; TOTAL_COINS reads back as
            // an unsigned long.
            Assert.Equal((3, 12UL), (read.DIFFICULTY_COUNT, read.TOTAL_COINS));
        }
    }
}
