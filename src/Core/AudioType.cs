namespace Core
{
    /// <summary>
    /// The mixer group a sound plays through.
    /// </summary>
    public enum AudioType
    {
        Master,
        Music,
        Sfx
    }
}
