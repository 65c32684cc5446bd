/*
 * Player settings and lifetime statistics, kept as one lazily loaded instance and serialized whole
 * into the settings file. Recording a finished game updates several things: the longest single
 * game, the high score by wave, the list of games keyed by ID and the running total of play time.
 * The file is then written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Core
{
    [Serializable]
    public class SaveSettings
    {
        private static SaveSettings m_Instance;
        /// <summary>
        /// First access loads the file, or builds defaults when there is no file. Those defaults
        /// are not written to disk until some save call runs.
        /// </summary>
        public static SaveSettings Instance => m_Instance ?? (m_Instance = Core.Save.LoadSettings());
        
        public string LOCALIZATION_LANGUAGE;
        /// <summary>
        /// The first king starts unlocked, and UnlockAllKings keeps it unlocked even when it locks
        /// the others.
        /// </summary>
        public bool KING_OF_NOTHING_UNLOCKED = true; 
        public bool TUTORIAL_ALREADY_PLAYED;
        public bool GODLIKE_CHEAT_ENABLED;
        public bool KING_OF_SPELLS_UNLOCKED;
        public bool KING_OF_BLOOD_UNLOCKED;
        public bool KING_OF_COINS_UNLOCKED;
        
        /// <summary>
        /// Being a constant, it is not written into the JSON file.
        /// </summary>
        public const int MAX_DIFFICULTY_COUNT = 3;
        public int DIFFICULTY_COUNT = 1;
        public int DIFFICULTY_SELECTED ;
        
        public GameplayUI_ChangeSpeedView.Speed PREFERRED_GAMEPLAY_SPEED;
        public float AUDIO_MASTER_VOLUME;
        public float AUDIO_MUSIC_VOLUME;
        public float AUDIO_SFX_VOLUME;
        
        public float OPTIONS_MUSIC_SLIDER_VALUE = 5;
        public float OPTIONS_SFX_SLIDER_VALUE = 5;
        /// <summary>
        /// Defaults to the last index of the resolutions the display reports: index 9 when ten are
        /// listed.
        /// </summary>
        public int OPTIONS_RESOLUTION_DROPDOWN_VALUE = Screen.resolutions.Length - 1;
        public bool OPTIONS_FULLSCREEN_TOGGLE_VALUE  = true;
        public bool OPTIONS_SHOW_PLOT_DAMAGE_TOGGLE_VALUE  = true;
        
        public int START_WAVE;
        public int START_COINS;
        public int GAMES_PLAYED;
        public int MAX_TIME_IN_GAME;
        public ulong TOTAL_TIME_IN_GAME;
        public ulong TOTAL_COINS;
        public ulong TOTAL_ENEMIES_KILLED;
        public List<GameContainer> GAME_STATISTICS = new List<GameContainer>();
        public GameContainer HighScore;

        public bool SHOW_FPS;

        /// <summary>
        /// Maps each king to its unlock flag. Any other ownership value throws.
        /// </summary>
        public bool IsKingEnabled(CardOwnership king)
        {
            return king switch
            {
                CardOwnership.KingOfNothing => KING_OF_NOTHING_UNLOCKED,
                CardOwnership.KingOfSpells => KING_OF_SPELLS_UNLOCKED,
                CardOwnership.KingOfBlood => KING_OF_BLOOD_UNLOCKED,
                CardOwnership.KingOfCoins => KING_OF_COINS_UNLOCKED,
                _ => throw new NotImplementedException("This card ownership type is not implemented.")
            };
        }

        public void SaveGameStatistics(GameContainer gameContainer)
        {
            // Keeps the longest single game in seconds: a stored 300 and a new 250 leaves 300.
            MAX_TIME_IN_GAME = Mathf.Max(MAX_TIME_IN_GAME, gameContainer.TimeInGame);

            // Only a strictly higher wave replaces the high score, so on a tie the earlier game
            // stays.
            if (HighScore == null || HighScore.Wave < gameContainer.Wave)
            {
                HighScore = gameContainer; 
            }

            // Saving a game again under the same ID replaces its earlier entry instead of adding a
            // duplicate.
            int index = GAME_STATISTICS.FindIndex(stats => stats.ID == gameContainer.ID);

            // A new ID adds its full time to the total, while a known ID adds only the change
            // since its last save. With a total of 1000, an old entry of 200 and a new one of 260,
            // the total becomes 1060.
            if (index == -1)
            {
                GAME_STATISTICS.Add(gameContainer);
                TOTAL_TIME_IN_GAME += (uint)gameContainer.TimeInGame;
            }
            else
            {
                // A lower new time takes its difference off the total.
                TOTAL_TIME_IN_GAME = (ulong)((long)TOTAL_TIME_IN_GAME + gameContainer.TimeInGame - GAME_STATISTICS[index].TimeInGame);
                GAME_STATISTICS[index] = gameContainer; 
            }
            
            // Every recorded game rewrites the whole settings file.
            Core.Save.Settings();
        }

        /// <summary>
        /// The argument sets the three other kings together, and the file is saved immediately.
        /// </summary>
        public void UnlockAllKings(bool unlock)
        {
            KING_OF_NOTHING_UNLOCKED = true;
            KING_OF_SPELLS_UNLOCKED = unlock;
            KING_OF_BLOOD_UNLOCKED = unlock;
            KING_OF_COINS_UNLOCKED = unlock;
            Save.Settings();
        }
    }
}
