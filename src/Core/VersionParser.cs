/*
 * Extracts a release date from a game page's HTML and reads the local version record bundled with
 * the game. ParseCreatedAtFromPageContent walks forward through the markup to the first cell of
 * the info table. It turns that cell's abbr title into a yyyy-MM-dd string, or returns an
 * ERROR-prefixed message when a marker is missing or the date does not match.
 * GetCurrentVersionInfo parses a JSON text asset from Resources. Without that asset, it falls back
 * to an Unknown version dated DateTime.MinValue.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Core
{
    public class VersionParser
    {
        public string ParseCreatedAtFromPageContent(string pageContent)
        {
            // Only the first panel with this id prefix is used. Every later search starts after
            // it, so earlier tables on the page are ignored.
            int gameInfoDivIndex = pageContent.IndexOf("id=\"game_info_panel_");
            if (gameInfoDivIndex == -1)
            {
                return "ERROR: COULD NOT FIND DIV";
            }

            // These lookups are chained, and a -1 from any of them is passed on, so it is caught
            // as the abbr search failing.
            int tableIndex = pageContent.IndexOf("<table", gameInfoDivIndex);
            int tbodyIndex = tableIndex == -1 ? -1 : pageContent.IndexOf("<tbody", tableIndex);
            int firstRowIndex = tbodyIndex == -1 ? -1 : pageContent.IndexOf("<tr", tbodyIndex);
            int firstCellIndex = firstRowIndex == -1 ? -1 : pageContent.IndexOf("<td", firstRowIndex + 1);
            int abbrIndex = firstCellIndex == -1 ? -1 : pageContent.IndexOf("<abbr title=\"", firstCellIndex);
            if (abbrIndex == -1)
            {
                return "ERROR: COULD NOT FIND ABBR";
            }

            // Takes the attribute text between the opening quote of the title and the next quote.
            string dateString = pageContent.Substring(abbrIndex + "<abbr title=\"".Length,
                pageContent.IndexOf("\"", abbrIndex + "<abbr title=\"".Length) -
                (abbrIndex + "<abbr title=\"".Length));

            // The format must match exactly and uses the invariant culture, so month names must be
            // full English names. Any other text gives the error below.
            if (!DateTime.TryParseExact(dateString, "dd MMMM yyyy @ HH:mm UTC", CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal, out DateTime date))
            {
                return "ERROR: COULD NOT PARSE DATE";
            }

            // Only the date is kept, in an order where string comparison matches date order.
            return date.ToString("yyyy-MM-dd");
        }

        public VersionInfo GetCurrentVersionInfo()
        {
            // Version.txt is a text asset in Resources, which a built player packs in its data.
            TextAsset file = Resources.Load<TextAsset>("Version");

            // A missing asset yields the Unknown version, which callers can check so they ignore
            // the placeholder date.
            if (file == null)
            {
                Debug.LogWarning("Version file not found: Resources/Version.txt");
                return new VersionInfo
                {
                    Version = "Unknown",
                    CreatedAt = DateTime.MinValue.ToString("yyyy-MM-dd")
                };
            }

            // The asset text must be JSON whose Version and CreatedAt fields match the field names
            // here.
            return JsonUtility.FromJson<VersionInfo>(file.text);
        }
    }
}
