/*
 * Kind of element a UIElement entry names; Button is its one value.
 */
namespace Kingdom2DUI.Scripts.Classes
{
    public enum InterfaceElementType
    {
        Button
    }
}
