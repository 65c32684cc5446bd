using System;
using UnityEngine;

namespace Core
{
    public static class UpdateChecker
    {
        private static readonly VersionFetcher versionFetcher = new VersionFetcher();
        private static readonly VersionParser versionParser = new VersionParser();

        public static VersionInfo OnlineInfoCache { get; private set; }
        public static VersionInfo LocalInfoCache { get; private set; }
        public static bool HasUpdates { get; private set; }
        
        /// <summary>
        /// Online and local info are refreshed together; the callback runs on every path, after
        /// HasUpdates is set.
        /// </summary>
        public static void UpdateInfo(Action onUpdateComplete)
        {
            versionFetcher.GetOnlineVersionInfo(info =>
            {
                OnlineInfoCache = info;
                LocalInfoCache = versionParser.GetCurrentVersionInfo();
                
                if (OnlineInfoCache == null)
                {
                    // Re-entering the fetch here from inside its own callback starts another
                    // request.
                    UpdateInfoSync();
                }
                
                if (LocalInfoCache == null || OnlineInfoCache == null)
                {
                    Debug.LogWarning($"Version information could not be retrieved.");
                    HasUpdates = false;
                    onUpdateComplete?.Invoke();
                    return;
                }

                // A local file that reports an unknown version disables the update check.
                if (LocalInfoCache.Version == "Unknown")
                {
                    Debug.LogWarning($"Version information is unknown.");
                    HasUpdates = false;
                    onUpdateComplete?.Invoke();
                    return;
                }

                // CreatedAt strings are yyyy-MM-dd, so ordinal order matches date order, e.g.
                // 2024-03-05 sorts after 2024-02-28; an online page that failed to parse gives
                // an ERROR string, which is no update.
                HasUpdates = !OnlineInfoCache.CreatedAt.StartsWith("ERROR") && string.Compare(OnlineInfoCache.CreatedAt, LocalInfoCache.CreatedAt) > 0;
                
                onUpdateComplete?.Invoke();
            });
        }

        /// <summary>
        /// Busy-waits on the calling thread until the online info is set.
        /// </summary>
        public static void UpdateInfoSync()
        {
            LocalInfoCache = null;
            OnlineInfoCache = null;
            UpdateInfo(null);
            
            while (OnlineInfoCache == null)
            {
            }
        }
    }
}
