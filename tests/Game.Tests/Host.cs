using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Core;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>Boots the game on src/ as the example does, from a clean player and settings.</summary>
    internal static class Host
    {
        public static readonly string[] Scenes = { "MainMenu", "KingSelection", "YearShowcase", "Gameplay", "AfterGame" };

        /// <summary>
        /// Drops the registered assets, runs <paramref name="assets"/> (registrations the boot needs), then boots with
        /// <paramref name="first"/> as the first scene and a new persistent folder unless one is given; returns it.
        /// </summary>
        public static string Boot(Action assets = null, string first = "MainMenu", string persistent = null)
        {
            Player.Reset();
            assets?.Invoke();
            typeof(SaveSettings).GetField("m_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            persistent ??= Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Player.Boot(Player.FindDataPath(), persistent, Scenes.OrderBy(s => s != first).ToArray());
            return persistent;
        }

        /// <summary>The game's log from now on.</summary>
        public static StringWriter Log()
        {
            var log = new StringWriter();
            Console.SetOut(log);
            return log;
        }
    }
}
