namespace Core.OperatingModes
{
    /// <summary>
    /// Singletons implementing this get their object created before the first scene loads.
    /// </summary>
    public interface IInitializeOnLoad
    {
    }
}
