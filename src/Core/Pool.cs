/*
 * Extends Unity's ObjectPool to track handed-out elements in a list. Get records each element, and
 * Release forwards only elements in that list, so a repeated release of the same element is
 * ignored. Clear and Dispose also empty the list. Get and Release hide the base members rather
 * than override them, so tracking happens only when they are called through a Pool<T> reference.
 */
using System;
using System.Collections.Generic;

using UnityEngine.Pool;

namespace Core
{
    /// <summary>
    /// Extended ObjectPool with Actives lists
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Pool<T> : ObjectPool<T> where T : class
    {
        public List<T> Actives => _actives;
        readonly List<T> _actives = new();
        public Pool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null, Action<T> actionOnDestroy = null, bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000) : 
            base(createFunc, actionOnGet, actionOnRelease, actionOnDestroy, collectionCheck, defaultCapacity, maxSize)
        {
        }

        public int CountActive => _actives.Count;

        new public T Get()
        {
            T element = base.Get();
            _actives.Add(element);
            return element;
        }
        new public void Release(T element)
        {
            // Contains and Remove are linear in the number of active elements.
            if (!_actives.Contains(element))
                return;
            _actives.Remove(element);
            base.Release(element);
        }

        public void Clear()
        {
            base.Clear();
            _actives.Clear();
        }
        public new void Dispose()
        {
            _actives.Clear();
            base.Dispose();
        }

        /// <summary>
        /// True only between this pool's Get and Release of the element.
        /// </summary>
        public bool IsActive(T element)
            => _actives.Contains(element);
        /// <summary>
        /// Indexes in Get order; each release shifts later elements down by one.
        /// </summary>
        public T GetActive(int index)
            => _actives[index];
    }
}
