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
                // The page content is null after a request error and is passed to the parser
                // unchanged.
                string createdAt = versionParser.ParseCreatedAtFromPageContent(pageContent);
                onComplete(new VersionInfo
                {
                    Version = "Unknown",
                    CreatedAt = createdAt
                });
            });
        }
    }
}
