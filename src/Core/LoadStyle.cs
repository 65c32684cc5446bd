namespace Core
{
    /// <summary>
    /// Whether a scene loads before the covering transition or after it.
    /// </summary>
    public enum LoadStyle
    {
        BeforeTransition,
        AfterTransition
    }
}
