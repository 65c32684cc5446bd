/*
 * Serializable record of a card's name and level, used inside saved game snapshots.
 */
using System;

namespace Core
{
    [Serializable]
    public class CardContainer
    {
        public string Name;
        public int Level;
    }
}
