// Stand-in for Unity's audio mixer (UnityEngine.Audio), loaded from a JSON asset that lists its
// groups by path and its exposed parameters by name:
//   {"m_Groups": ["Master", "Master/Music", "Master/Sfx"], "m_ExposedParameters": ["Master", "Music", "Sfx"]}
// Exposed parameters start at 0; nothing is mixed.
using System;
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        [SerializeField] string[] m_Groups = Array.Empty<string>();
        [SerializeField] string[] m_ExposedParameters = Array.Empty<string>();

        AudioMixerGroup[] _groups;
        Dictionary<string, float> _parameters;

        /// <summary>
        /// The groups whose path holds subPath as whole names ("Sfx" finds "Master/Sfx"), in the
        /// asset's order.
        /// </summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            if (_groups == null)
            {
                _groups = new AudioMixerGroup[m_Groups.Length];
                for (int i = 0; i < m_Groups.Length; i++)
                    _groups[i] = new AudioMixerGroup(m_Groups[i]);
            }

            var found = new List<AudioMixerGroup>();
            foreach (var group in _groups)
            {
                if (("/" + group.path + "/").Contains("/" + subPath.Trim('/') + "/"))
                    found.Add(group);
            }
            return found.ToArray();
        }

        /// <summary>
        /// False when no exposed parameter has that name.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            if (!Parameters.ContainsKey(name))
                return false;
            Parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return Parameters.TryGetValue(name, out value);
        }

        Dictionary<string, float> Parameters
        {
            get
            {
                if (_parameters == null)
                {
                    _parameters = new Dictionary<string, float>();
                    foreach (var parameter in m_ExposedParameters)
                        _parameters[parameter] = 0f;
                }
                return _parameters;
            }
        }
    }

    public class AudioMixerGroup : Object
    {
        internal readonly string path;

        internal AudioMixerGroup(string path)
        {
            this.path = path;
            name = path.Substring(path.LastIndexOf('/') + 1);
        }
    }
}
