namespace Core.Cameras
{
    /// <summary>
    /// Virtual cameras, found by the object name Cine_ followed by the value.
    /// </summary>
    public enum GameCams
    {
        Main,
        Left
    }
}
