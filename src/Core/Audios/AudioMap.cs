/*
 * Two-way map between names and audio sources: Add and Remove keep two dictionaries in step, and
 * Forward and Reverse expose them through Indexer wrappers that allow lookup, assignment and key
 * checks but not removal. Writing through an Indexer changes only the dictionary it wraps.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Core.Audios
{
    public class AudioMap
    {
        public class Indexer<TKey, TValue>
        {
            private Dictionary<TKey, TValue> _dictionary;
            public Indexer(Dictionary<TKey, TValue> dictionary) => _dictionary = dictionary;
            public TValue this[TKey index]
            {
                get => _dictionary[index];
                set => _dictionary[index] = value;
            }
            public bool Contains(TKey key) => _dictionary.ContainsKey(key);
        }

        private Dictionary<string, AudioSource> _forward = new Dictionary<string, AudioSource>();
        private Dictionary<AudioSource, string> _reverse = new Dictionary<AudioSource, string>();

        public Indexer<string, AudioSource> Forward { get; private set; }
        public Indexer<AudioSource, string> Reverse { get; private set; }

        public AudioMap()
        {
            Forward = new Indexer<string, AudioSource>(_forward);
            Reverse = new Indexer<AudioSource, string>(_reverse);
        }

        /// <summary>
        /// A duplicate name throws before the reverse side is touched; a duplicate source throws
        /// after the name has already been added.
        /// </summary>
        public void Add(string name, AudioSource source) { _forward.Add(name, source); _reverse.Add(source, name); }

        /// <summary>
        /// When the key is missing, the out value is null, and Dictionary.Remove throws
        /// ArgumentNullException on a null key; the same holds for a missing source in the overload
        /// below.
        /// </summary>
        public void Remove(string key) { _forward.Remove(key, out AudioSource value); _reverse.Remove(value); }
        public void Remove(AudioSource value) { _reverse.Remove(value, out string key); _forward.Remove(key); }
    }
}
