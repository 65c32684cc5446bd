/*
 * An empty enum of input devices; it declares no named values.
 */
namespace Core.UI
{
    public enum InputDevice
    {
    }
}
