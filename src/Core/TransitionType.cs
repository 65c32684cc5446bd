namespace Core
{
    /// <summary>
    /// In covers the screen, Out reveals it.
    /// </summary>
    public enum TransitionType
    {
        In,
        Out
    }
}
