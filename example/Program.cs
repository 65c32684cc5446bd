using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

// The example host: does the engine's part and no more. It boots whatever the game assembly holds on the
// stand-in's player loop, with src/ as the data folder, and steps frames; the game's log goes to the console.
public static class Program
{
    /// <summary>The build-settings scenes, in order: the first is loaded at start.</summary>
    public static readonly string[] Scenes = { "MainMenu", "KingSelection", "YearShowcase", "Gameplay", "AfterGame" };

    public static int Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : 5f;
        string persistent = Path.Combine(Path.GetTempPath(), "game-persistent-data");
        // The popup prefabs the game finds under Resources/Popups (prefabs are not files here): its two defaults.
        foreach (string name in new[] { "World", "Screen" })
        {
            GameObject popup = Player.CreatePrefab("Popups/" + name);
            popup.AddComponent<TMPro.TMP_Text>();
            JsonUtility.FromJsonOverwrite($"{{\"_popupType\":{(name == "World" ? 0 : 1)},\"_mainText\":\"Popups/{name}\"}}", popup.AddComponent<Core.Popups.StaticPopup>());
        }
        Player.Boot(Player.FindDataPath(), persistent, Scenes);
        Player.Run(seconds, 1f / 60f);
        Scene scene = SceneManager.GetActiveScene();
        Console.WriteLine($"Ran {Time.frameCount} frames ({Time.unscaledTime:F1} s); active scene '{scene.name}' with {scene.rootCount} root objects{(Player.HasQuit ? "; quit" : "")}.");
        return 0;
    }
}
