namespace Core.Entities
{
    /// <summary>
    /// A troop's role: fighter, or the diplomat or merchant a king sends.
    /// </summary>
    public enum EntityType
    {
        Battle,
        Diplomat,
        Merchant
    }

    public enum EntityRange
    {
        Melee,
        Ranged
    }

    public enum DificultyLevel
    {
    }
}
