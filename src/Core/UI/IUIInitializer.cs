namespace Core.UI
{
    /// <summary>
    /// Sub-controllers implementing this get Initialize called on every enable of their controller.
    /// </summary>
    public interface IUIInitializer
    {
        void Initialize();
    }
}
