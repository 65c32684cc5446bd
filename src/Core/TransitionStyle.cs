namespace Core
{
    /// <summary>
    /// Each value names a TransitionPreset class: the value followed by "Transition".
    /// </summary>
    public enum TransitionStyle
    {
        Fade,
        Slide
    }
}
