/*
 * Tells whether an array holds an item, using Array.IndexOf's equality check.
 */
namespace CoreLib
{
    public static class ArrayExtensions
    {
        public static bool Contains<T>(this T[] array, T item) => System.Array.IndexOf(array, item) >= 0;
    }
}
