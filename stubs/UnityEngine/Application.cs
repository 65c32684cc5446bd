// Stand-in for the Unity engine (UnityEngine): Application, Screen, QualitySettings, Cursor, Debug.
using System;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2,
    }

    public static class Application
    {
        /// <summary>The game's data folder (src/); Resources are read from its Resources/ folder.</summary>
        public static string dataPath { get; internal set; } = "";

        public static string persistentDataPath { get; internal set; } = "";

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The host may set it to try the game offline.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>Asked on Quit; any handler answering false cancels it.</summary>
        public static event Func<bool> wantsToQuit;

        /// <summary>Records the URL (Player.OpenedUrls); nothing is opened.</summary>
        public static void OpenURL(string url) => Player.OpenURL(url);

        /// <summary>Ends the player loop, unless a wantsToQuit handler refuses.</summary>
        public static void Quit()
        {
            if (wantsToQuit != null)
                foreach (Func<bool> handler in wantsToQuit.GetInvocationList())
                    if (!handler())
                        return;
            Player.HasQuit = true;
        }

        internal static void Reset()
        {
            dataPath = persistentDataPath = "";
            targetFrameRate = -1;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            wantsToQuit = null;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        private static readonly Resolution[] s_Resolutions =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };

        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; set; }
        /// <summary>
        /// This stub always returns the same three 60 Hz modes, as a fresh copy on each call; Unity
        /// lists the modes the monitor supports.
        /// </summary>
        public static Resolution[] resolutions => (Resolution[])s_Resolutions.Clone();

        /// <summary>
        /// Here width and height change at once, while Unity applies a resolution switch only after
        /// the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset() => SetResolution(1920, 1080, true);

        static Screen() => Reset();
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2,
    }

    public enum CursorMode
    {
        Auto = 0,
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }

        /// <summary>
        /// The body is empty here, so the cursor image never changes; Unity shows the given texture
        /// as the cursor.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogException(Exception exception) => Write("Exception: ", exception);

        /// <summary>
        /// Nothing is drawn in this stub; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f)
        {
        }

        private static void Write(string level, object message) => Console.WriteLine(level + (message ?? "Null"));
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace() => Environment.StackTrace;
    }
}
