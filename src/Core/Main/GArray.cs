/*
 * Keeps a shared stack of spare arrays for each element type. Get reuses a pooled array or
 * allocates a new one, and Return pushes an array back for later reuse.
 */
using System;
using System.Collections.Generic;

namespace Core.Main
{
    public static class GArray
    {
        private static Dictionary<Type, Stack<Array>> m_ArrayPool = new Dictionary<Type, Stack<Array>>();

        public static T[] Get<T>(int size)
        {
            if (!m_ArrayPool.TryGetValue(typeof(T), out var stack))
            {
                stack = new Stack<Array>();
                m_ArrayPool[typeof(T)] = stack;
            }

            if (stack.Count > 0)
            {
                T[] Array = (T[])stack.Pop();
                // A pooled array longer than requested is returned as is, so callers cannot assume
                // its length equals size. It also keeps its earlier contents.
                if (Array.Length >= size)
                {
                    return Array;
                }
                // Resize allocates a larger array and copies the old elements into it. A pooled
                // length 4 asked for 10 returns length 10 with four old values.
                System.Array.Resize(ref Array, size);
                return Array;
            }

            return new T[size];
        }

        public static void Return<T>(T[] array)
        {
            if (!m_ArrayPool.TryGetValue(typeof(T), out var stack))
            {
                stack = new Stack<Array>();
                m_ArrayPool[typeof(T)] = stack;
            }

            stack.Push(array);
        }
    }
}
