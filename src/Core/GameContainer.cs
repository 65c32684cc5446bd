/*
 * Captures the current run as a serializable record: wave, currency, mode, play time, kings,
 * policies, cards in hand and plot areas. Its identity is a hash of its own JSON. Create fills the
 * record from live scene and wave data through UpdateStats, then hashes it with ComputeID. That
 * order matters, because the ID is derived from the fields that were just filled. Save hands the
 * record to the persistent settings, which add it to their statistics and write the settings file.
 */
using System;
using System.Linq;
using Core.Kingdoms;
using Policies;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Core
{
    [Serializable]
    public class GameContainer
    {
        #region Variables
        public string ID;

        public int Wave;
        public int Currency;
        public bool EndlessMode;
        public int TimeInGame;
        public KingAffection PlayerKing;
        public KingAffection[] Affections;
        public PolicyVariables PolicyVariables;
        public CardContainer[] OnHandsCards;
        public KingdomAreaContainer[] Areas;
        #endregion
        private static GameContainer m_Instance;
        /// <summary>
        /// Built lazily on first access from the scene state at that moment. Later reads return the
        /// same snapshot until UpdateStats is called on it again.
        /// </summary>
        public static GameContainer Instance => m_Instance ?? (m_Instance = Create());

        #region Methods
        /// <summary>
        /// The ID is the lowercase hex SHA-256 of the pretty-printed JSON. That JSON also includes
        /// the ID field, so the result depends on the ID held beforehand as well as on the stats.
        /// </summary>
        public void ComputeID()
        {
            using var sha256 = System.Security.Cryptography.SHA256.Create();
            byte[] hashBytes = sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(ToString()));
            ID = BitConverter.ToString(hashBytes).Replace("-", "").ToLower();
        }

        /// <summary>
        /// TimeInGame counts whole seconds since the current scene loaded, rounded to the nearest
        /// second: 125.6 seconds gives 126.
        /// </summary>
        public void UpdateStats()
        {
             TimeInGame = Mathf.RoundToInt(Time.timeSinceLevelLoad);
             
             KingdomArea[] kingdomAreas = Object.FindObjectsOfType<KingdomArea>();

             OnHandsCards = CardUI._onHandCards.Select(card => card.ToCardContainer()).ToArray();
             Wave = Core.Wave.Data.Wave;
             Currency = Core.Wave.Data.Currency;
             EndlessMode = Core.Wave.Data.EndlessMode;
             PlayerKing = Core.Wave.PlayerKing;
             Affections = Core.Wave.Data.Kings;
             PolicyVariables = PolicyVariables.Instance;
             Areas = kingdomAreas.Select(area => area.ToKingdomAreaContainer()).ToArray();
        }

        public static GameContainer Create()
        {
            GameContainer container = new GameContainer();
            container.UpdateStats();
            container.ComputeID();
            return container;
        }

        public void Save()
        {
            SaveSettings.Instance.SaveGameStatistics(this);
            Core.Save.Settings();
        }
        #endregion

        public override string ToString()
        {
            return JsonUtility.ToJson(this, true);
        }
    }
}
