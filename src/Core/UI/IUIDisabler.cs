namespace Core.UI
{
    /// <summary>
    /// Sub-controllers implementing this get OnParentDisabled called when their controller is disabled.
    /// </summary>
    public interface IUIDisabler
    {
        void OnParentDisabled();
    }
}
