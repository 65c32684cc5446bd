namespace Core
{
    /// <summary>
    /// The player's answer to a king's diplomat.
    /// </summary>
    public enum DiplomatOptions
    {
        Accepted,
        Battle,
        GiveMoney
    }

    /// <summary>
    /// What follows from the answer to a diplomat.
    /// </summary>
    public enum DiplomatActions
    {
        Nothing,
        Battle
    }
}
