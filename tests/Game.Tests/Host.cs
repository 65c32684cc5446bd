using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Core;
using Core.Entities;
using Core.Itens;
using UnityEngine;
using ScriptableObject = UnityEngine.ScriptableObject;

namespace Game.Tests
{
    /// <summary>Boots the game on src/ as the example does, from a clean player and settings.</summary>
    internal static class Host
    {
        public static readonly string[] Scenes = { "MainMenu", "KingSelection", "YearShowcase", "Gameplay", "AfterGame" };

        /// <summary>
        /// Drops the registered assets, runs <paramref name="assets"/> (registrations the boot needs), then boots with
        /// <paramref name="first"/> as the first scene, from <paramref name="data"/> or src/, and a new persistent folder
        /// unless one is given; returns it.
        /// </summary>
        public static string Boot(Action assets = null, string first = "MainMenu", string persistent = null, string data = null)
        {
            Player.Reset();
            Popups();
            assets?.Invoke();
            typeof(SaveSettings).GetField("m_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            persistent ??= Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Player.Boot(data ?? Player.FindDataPath(), persistent, Scenes.OrderBy(s => s != first).ToArray());
            return persistent;
        }

        /// <summary>The popup prefabs the example host registers: the two defaults, a static popup with its text.</summary>
        public static void Popups()
        {
            foreach (string name in new[] { "World", "Screen" })
            {
                GameObject popup = Player.CreatePrefab("Popups/" + name);
                popup.AddComponent<TMPro.TMP_Text>();
                JsonUtility.FromJsonOverwrite($"{{\"_popupType\":{(name == "World" ? 0 : 1)},\"_mainText\":\"Popups/{name}\"}}", popup.AddComponent<Core.Popups.StaticPopup>());
            }
        }

        /// <summary>
        /// Starts a run as the king selection does, of the first of two kings (empty decks, green and red hits), with the
        /// kings also the wave options' collection; returns once the run's scene is loaded.
        /// </summary>
        public static KingCollectionSo Run(string scene = "Gameplay")
        {
            var kings = ScriptableObject.CreateInstance<KingCollectionSo>();
            KingSo[] two = { ScriptableObject.CreateInstance<KingSo>(), ScriptableObject.CreateInstance<KingSo>() };
            for (int i = 0; i < 2; i++)
            {
                two[i].name = i == 0 ? "KingOfNothing" : "KingOfBlood";
                two[i].HitColor = i == 0 ? Color.green : Color.red;
                two[i].Deck = ScriptableObject.CreateInstance<DeckSo>();
                two[i].Castle = ScriptableObject.CreateInstance<CastleSo>();
                two[i].Castle.Owner = i == 0 ? CardOwnership.KingOfNothing : CardOwnership.KingOfBlood;
            }
            GameplayHud.SetField(kings, "_groupArray", two);
            Player.Register("Levels/Kings", kings);
            Wave.StartNewGame(0, kings, scene);
            Player.Run(3f);
            return kings;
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
