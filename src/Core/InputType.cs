namespace Core
{
    /// <summary>
    /// The device family last used; None until any input.
    /// </summary>
    public enum InputType
    {
        None,
        Keyboard,
        Gamepad
    }
}
