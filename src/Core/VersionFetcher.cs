using System;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// Builds VersionInfo from the release page; Version is always Unknown and only CreatedAt
    /// carries data.
    /// </summary>
    public class VersionFetcher
    {
        private const string GameUrl = "https://jalvilia.example/3kings";
        private readonly PageLoader pageLoader = new PageLoader();
        private readonly VersionParser versionParser = new VersionParser();
        
        public void GetOnlineVersionInfo(Action<VersionInfo> onComplete)
        {
            pageLoader.LoadPageContent(GameUrl, pageContent =>
            {
                // After a request error the page content is null and is parsed as an empty page.
                string createdAt = versionParser.ParseCreatedAtFromPageContent(pageContent ?? "");
                onComplete(new VersionInfo
                {
                    Version = "Unknown",
                    CreatedAt = createdAt
                });
            });
        }
    }
}
