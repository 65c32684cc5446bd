/*
 * Tests the version parser on crafted release-page HTML and on the shipped Version.txt, and runs
 * the whole update check through to its callback.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using Core;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>J04: the release page's date and the shipped Version.txt the update check compares.</summary>
    public class UpdateCheckTests
    {
        /// <summary>
        /// A minimal page holding the info panel div, a table, and an abbr whose title carries the
        /// date.
        /// </summary>
        private const string Page =
            "<div id=\"game_info_panel_widget\"><table><tbody><tr><td>Updated</td>" +
            "<td><abbr title=\"05 March 2024 @ 14:30 UTC\">Mar 05</abbr></td></tr></tbody></table></div>";

        [Fact]
        public void ParsesTheReleaseDateOfTheGameInfoPanel()
        {
            // The abbr title becomes a yyyy-MM-dd string, and its time of day is dropped.
            Assert.Equal("2024-03-05", new VersionParser().ParseCreatedAtFromPageContent(Page));
        }

        [Theory]
        [InlineData("<html>no panel</html>", "ERROR: COULD NOT FIND DIV")]
        [InlineData("<div id=\"game_info_panel_x\">no table</div>", "ERROR: COULD NOT FIND ABBR")]
        [InlineData("<div id=\"game_info_panel_x\"><table><tbody><tr><td>Updated</td></tr></tbody></table>", "ERROR: COULD NOT FIND ABBR")]
        [InlineData("<div id=\"game_info_panel_x\"><table><tbody><tr><td><abbr title=\"March 5th\">", "ERROR: COULD NOT PARSE DATE")]
        public void ReportsEachPageFault(string page, string expected)
        {
            // Each page stops at its first missing piece; the game_info_panel_x ids still pass the
            // div step.
            Assert.Equal(expected, new VersionParser().ParseCreatedAtFromPageContent(page));
        }

        [Fact]
        public void ReadsTheShippedVersionTxtOrMarksTheVersionUnknown()
        {
            string persistent = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Player.Boot(Player.FindDataPath(), persistent);
            VersionInfo shipped = new VersionParser().GetCurrentVersionInfo();
            Assert.NotEqual("Unknown", shipped.Version);
            Assert.True(DateTime.TryParseExact(shipped.CreatedAt, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _));

            Player.Boot(persistent, persistent);
            // With the temporary folder as the data path there is no Version.txt, so the version
            // is Unknown.
            Assert.Equal("Unknown", new VersionParser().GetCurrentVersionInfo().Version);
            Directory.Delete(persistent, true);
        }

        [Fact]
        public void TheCheckEndsWithItsCallbackWhenThePageCannotBeFetched()
        {
            Player.Boot(Player.FindDataPath(), Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            bool done = false;
            UpdateChecker.UpdateInfo(() => done = true);
            // The fetch runs in real time, so each frame step is paired with a real sleep, for up
            // to 30 wall-clock seconds.
            for (var clock = Stopwatch.StartNew(); !done && clock.Elapsed.TotalSeconds < 30; Thread.Sleep(10))
                Player.Step(1f / 60f);
            Assert.True(done);
            Assert.StartsWith("ERROR", UpdateChecker.OnlineInfoCache.CreatedAt);
            Assert.False(UpdateChecker.HasUpdates);
            // The fetch is expected to fail here: the online date is an error, no update is
            // reported, and the local version is still read.
            Assert.NotEqual("Unknown", UpdateChecker.LocalInfoCache.Version);
        }
    }
}
