/*
 * Serializable record of one kingdom plot: its name, the total damage it has taken and the card
 * placed on it.
 */
using System;

namespace Core
{
    [Serializable]
    public class KingdomAreaContainer
    {
        public string Name;
        public float TotalDamage;
        public CardContainer Placed;
    }
}
