namespace Core
{
    /// <summary>
    /// Kind of a wave's day, as Wave.GetWaveType reads it from the options' day counts.
    /// </summary>
    public enum WaveType
    {
        Battle,
        Merchant,
        Diplomat,
        Policy
    }
}
