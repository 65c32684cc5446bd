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
        private const string Page =
            "<div id=\"game_info_panel_widget\"><table><tbody><tr><td>Updated</td>" +
            "<td><abbr title=\"05 March 2024 @ 14:30 UTC\">Mar 05</abbr></td></tr></tbody></table></div>";

        [Fact]
        public void ParsesTheReleaseDateOfTheGameInfoPanel()
        {
            Assert.Equal("2024-03-05", new VersionParser().ParseCreatedAtFromPageContent(Page));
        }

        [Theory]
        [InlineData("<html>no panel</html>", "ERROR: COULD NOT FIND DIV")]
        [InlineData("<div id=\"game_info_panel_x\"><table><tbody><tr><td>Updated</td></tr></tbody></table>", "ERROR: COULD NOT FIND ABBR")]
        [InlineData("<div id=\"game_info_panel_x\"><table><tbody><tr><td><abbr title=\"March 5th\">", "ERROR: COULD NOT PARSE DATE")]
        public void ReportsEachPageFault(string page, string expected)
        {
            Assert.Equal(expected, new VersionParser().ParseCreatedAtFromPageContent(page));
        }

        [Fact]
        public void ReadsVersionTxtOrMarksTheVersionUnknown()
        {
            string data = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(data, "Resources"));
            Player.Boot(data, Path.Combine(data, "persistent"));
            Assert.Equal("Unknown", new VersionParser().GetCurrentVersionInfo().Version);

            File.WriteAllText(Path.Combine(data, "Resources", "Version.txt"), "{\"Version\":\"1.2.0\",\"CreatedAt\":\"2024-03-05\"}");
            VersionInfo info = new VersionParser().GetCurrentVersionInfo();
            Assert.Equal(("1.2.0", "2024-03-05"), (info.Version, info.CreatedAt));
            Directory.Delete(data, true);
        }

        [Fact]
        public void WithoutThePageTheCheckEndsAsForAPageWithoutTheDate()
        {
            Host.Boot();
            bool done = false;
            UpdateChecker.UpdateInfo(() => done = true);

            Assert.True(SpinWait.SpinUntil(() => { Player.Step(0.1f); return done; }, 30000));
            Assert.Equal("ERROR: COULD NOT FIND DIV", UpdateChecker.OnlineInfoCache.CreatedAt);
        }
    }
}
