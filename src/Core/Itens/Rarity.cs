using System;

namespace Core.Itens
{
    public enum Rarity
    {
        Common,
        Rare,
        Epic
    }

    /// <summary>
    /// One row of a weighted rarity table: Chance is the rarity's weight against the others.
    /// </summary>
    [Serializable]
    public struct RarityChance
    {
        public Rarity Rarity;
        public int Chance;
    }
}
