/*
 * Pool of AudioSource objects that also records which sources are handed out, in Actives and in
 * the NicknameActives map. Get, Release, Clear and Dispose hide the ObjectPool members, so this
 * tracking only runs when calls go through a SourcePool-typed reference; a call made through
 * ObjectPool<AudioSource> skips it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Pool;

namespace Core.Audios
{
    internal class SourcePool : ObjectPool<AudioSource>
    {
        public int ActiveCount => Actives.Count;

        public readonly AudioMap NicknameActives = new();
        public readonly List<AudioSource> Actives = new();

        public SourcePool(Func<AudioSource> createFunc, Action<AudioSource> actionOnGet = null,
            Action<AudioSource> actionOnRelease = null, Action<AudioSource> actionOnDestroy = null,
            bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000) : base(createFunc, actionOnGet,
            actionOnRelease, actionOnDestroy, collectionCheck, defaultCapacity, maxSize)
        {
        }

        public new AudioSource Get()
        {
            var value = base.Get();
            Actives.Add(value);
            return value;
        }

        public void Release(AudioSource element)
        {
            // Sources not in Actives are ignored, so releasing the same source twice returns early
            // instead of reaching the base pool's collection check.
            if (!Actives.Contains(element))
            {
                return;
            }
            
            if (NicknameActives.Reverse.Contains(element))
            {
                NicknameActives.Remove(element);
            }
            
            Actives.Remove(element);
            base.Release(element);
        }

        public new void Clear()
        {
            // The base Clear only affects sources waiting in the pool; active sources are dropped
            // from tracking without being returned.
            base.Clear();
            Actives.Clear();
        }

        public new void Dispose()
        {
            Actives.Clear();
            
            base.Dispose();
        }

        public bool IsActive(AudioSource element)
        {
            return Actives.Contains(element);
        }

        public AudioSource GetActive(int index)
        {
            return Actives[index];
        }
    }
}
