namespace Core.OperatingModes
{
    /// <summary>
    /// Called on the one instance kept by Singleton's Awake.
    /// </summary>
    public interface ISingletonAwake
    {
        void SAwake();
    }
}
