/*
 * Checks that ending a run records its statistics in the saved settings and that the scoreboard
 * lists it. It then checks how repeated saves replace entries and move the high score.
 */
using System.Reflection;
using Core;
using Core.Scoreboards;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J03: a run's statistics saved at its end, and the scoreboard over them.</summary>
    public class StatisticsTests
    {
        [Fact]
        public void ARunsEndUpdatesTheStatisticsAndTheScoreboardListsIt()
        {
            Host.Boot(first: "Gameplay");
            Host.Run();
            GameplayHud.Build(boot: false);
            Player.Run(2f);
            GameContainer run = GameContainer.Create();
            run.Save();

            string id = run.ID;
            run.ID = null;
            // Recomputing the ID after clearing it gives back the saved ID.
            run.ComputeID();
            SaveSettings saved = Save.LoadSettings();
            Assert.Equal((id, id, id), (run.ID, Assert.Single(saved.GAME_STATISTICS).ID, saved.HighScore.ID));
            Assert.Equal((run.TimeInGame, (ulong)run.TimeInGame), (saved.MAX_TIME_IN_GAME, saved.TOTAL_TIME_IN_GAME));
            var board = (Score[])typeof(Scoreboard).GetField("_data", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(new Scoreboard("Best", 2));
            // Reads the scoreboard's private data: with two slots and one run, the second slot
            // holds the No Record filler.
            Assert.Equal(("KingOfNothing", "No Record"), (board[0].Username, board[1].Username));
        }

        [Fact]
        public void ResavingARunReplacesItAndOnlyAHigherWaveTakesTheHighScore()
        {
            Host.Boot();
            SaveSettings settings = SaveSettings.Instance;
            settings.SaveGameStatistics(new GameContainer { ID = "a", Wave = 3, TimeInGame = 10 });
            settings.SaveGameStatistics(new GameContainer { ID = "a", Wave = 3, TimeInGame = 25 });
            settings.SaveGameStatistics(new GameContainer { ID = "b", Wave = 3, TimeInGame = 5 });
            // Run a's second save replaces its first, giving two entries, a total of 25 + 5 = 30
            // and a max of 25; b, at the same wave, does not take the high score.
            Assert.Equal((2, 25, 30UL, 25, "a"), (settings.GAME_STATISTICS.Count, settings.GAME_STATISTICS[0].TimeInGame, settings.TOTAL_TIME_IN_GAME, settings.MAX_TIME_IN_GAME, settings.HighScore.ID));

            // A resumed earlier save of run a, at a lower time.
            settings.SaveGameStatistics(new GameContainer { ID = "a", Wave = 3, TimeInGame = 20 });
            settings.SaveGameStatistics(new GameContainer { ID = "c", Wave = 4 });
            // The lower resave replaces a's entry, so the total falls to 20 + 5 + 0 = 25, and c's
            // higher wave takes the high score.
            Assert.Equal(("c", 25UL), (settings.HighScore.ID, settings.TOTAL_TIME_IN_GAME));
        }
    }
}
