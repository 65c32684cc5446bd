/*
 * Holds a serializable username and score. Overload overwrites both fields in place with the same
 * assignments as the constructor.
 */
using System;

namespace Core.Scoreboards
{
    [Serializable]
    public class Score
    {
        public string Username;
        public int Value;

        public Score(string username, int value)
        {
            Username = username;
            Value = value;
        }

        public void Overload(string username, int value)
        {
            Username = username;
            Value = value;
        }
    }
}
