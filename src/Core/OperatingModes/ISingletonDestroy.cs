namespace Core.OperatingModes
{
    /// <summary>
    /// Called when the live singleton instance is destroyed.
    /// </summary>
    public interface ISingletonDestroy
    {
        void SDestroy();
    }
}
