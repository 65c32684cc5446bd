/*
 * Builds a fixed-size score table from the saved game statistics.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core.Scoreboards
{
    public class Scoreboard
    {
        public string name { get; private set; }

        int _range;

        public int Range
        {
            get => _range;
            set => _range = value;
        }

        Score[] _data;

        public Scoreboard(string name, int range)
        {
            // On a non-positive range it only logs and returns, so the name and data stay null and
            // the range stays 0.
            if (range <= 0)
            {
                Debug.Log($"Range should be greater than 0 on scoreboard '{name}'");
                return;
            }

            _range = range;
            this.name = name;

            // The array has range + 1 slots, and the loop fills only the first range of them.
            _data = new Score[range + 1];

            List<GameContainer> stats = SaveSettings.Instance.GAME_STATISTICS;

            for (int i = 0; i < range; i++)
            {
                // Each entry is written as "wave;name" and then parsed back. When there are fewer
                // stats than the range, entries fall back to 0 and "No Record". For example, range
                // 3 with two stats makes the third entry ("No Record", 0).
                string stat = "0;No Record";
                if (stats.Count > i)
                    stat = $"{stats[i].Wave};{stats[i].PlayerKing.Name}";

                // Splitting into at most two parts keeps any ';' inside a player name intact.
                string[] split = stat.Split(';', 2);

                int value = int.Parse(split[0]);
                
                _data[i] = new Score(split[1], value);
            }
        }
    }
}
