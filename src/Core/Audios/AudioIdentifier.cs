/*
 * Serializable audio entry that pairs a string identifier with a clip and carries volume and pitch
 * override settings, each behind its own flag, exposed through read-only properties.
 */
using UnityEngine;

namespace Core.Audios
{
    [System.Serializable]
    public class AudioIdentifier
    {
        public string ID => m_Identifier;
        public AudioClip Clip => m_Clip;
        public bool CustomVolume => m_CustomVolume;
        public float Volume => m_Volume;
        public bool CustomPitch => m_CustomPitch;
        public float PitchMin => m_PitchMin;
        public float PitchMax => m_PitchMax;

        [SerializeField] private string m_Identifier;
        [SerializeField] private AudioClip m_Clip;

        [SerializeField] private bool m_CustomVolume;
        [SerializeField, Range(0, 1)] private float m_Volume = 1;

        [SerializeField] private bool m_CustomPitch;
        [SerializeField, Range(0, 2)] private float m_PitchMin = 1, m_PitchMax = 1;

        /// <summary>
        /// Always hands back this entry's clip through the out parameter, even when the identifier
        /// does not match, so callers must check the returned bool before using the clip.
        /// </summary>
        public bool IsIDEqualTo(string id, out AudioClip clip)
        {
            clip = m_Clip;
            return id == m_Identifier;
        }
    }
}
