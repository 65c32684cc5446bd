namespace Core
{
    /// <summary>
    /// The player's answer to a king's merchant.
    /// </summary>
    public enum MerchantOptions
    {
        Nothing,
        Ignore
    }

    /// <summary>
    /// What follows from the answer to a merchant.
    /// </summary>
    public enum MerchantActions
    {
        Nothing,
        Battle
    }
}
