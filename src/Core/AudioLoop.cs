/*
 * Two states, Disabled or Enabled, for whether audio loops.
 */
namespace Core
{
    public enum AudioLoop
    {
        Disabled,
        Enabled
    }
}
