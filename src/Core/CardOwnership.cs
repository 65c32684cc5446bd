namespace Core
{
    /// <summary>
    /// The king a card, castle or policy belongs to; No_King marks the neutral ones.
    /// </summary>
    public enum CardOwnership
    {
        No_King,
        KingOfNothing,
        KingOfSpells,
        KingOfBlood,
        KingOfCoins,
        KingOfStone,
        KingOfWar,
        KingOfNomads,
        KingOfArrows,
        KingOfKings
    }
}
