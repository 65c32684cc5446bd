// Stand-in for the Unity engine (UnityEngine.Pool): ObjectPool, a stack of idle instances.
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    public class ObjectPool<T> : IDisposable where T : class
    {
        private readonly Stack<T> m_Idle;
        private readonly Func<T> m_Create;
        private readonly Action<T> m_OnGet;
        private readonly Action<T> m_OnRelease;
        private readonly Action<T> m_OnDestroy;
        private readonly bool m_CollectionCheck;
        private readonly int m_MaxSize;

        public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null,
            Action<T> actionOnDestroy = null, bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
        {
            m_Create = createFunc ?? throw new ArgumentNullException(nameof(createFunc));
            m_OnGet = actionOnGet;
            m_OnRelease = actionOnRelease;
            m_OnDestroy = actionOnDestroy;
            m_CollectionCheck = collectionCheck;
            // maxSize is not checked. Unity's pool throws an ArgumentException for a maxSize of
            // zero or less, whereas this one then destroys every released element instead of
            // keeping it.
            m_MaxSize = maxSize;
            m_Idle = new Stack<T>(defaultCapacity);
        }

        public int CountAll { get; private set; }

        public T Get()
        {
            T element;
            if (m_Idle.Count == 0)
            {
                element = m_Create();
                CountAll++;
            }
            else
                element = m_Idle.Pop();
            m_OnGet?.Invoke(element);
            return element;
        }

        public void Release(T element)
        {
            if (m_CollectionCheck && m_Idle.Contains(element))
                throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
            m_OnRelease?.Invoke(element);
            if (m_Idle.Count < m_MaxSize)
                m_Idle.Push(element);
            else
            {
                CountAll--;
                m_OnDestroy?.Invoke(element);
            }
        }

        public void Clear()
        {
            foreach (T element in m_Idle)
                m_OnDestroy?.Invoke(element);
            m_Idle.Clear();
            CountAll = 0;
        }

        public void Dispose() => Clear();
    }
}
