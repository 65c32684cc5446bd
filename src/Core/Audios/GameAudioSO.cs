/*
 * Asset that maps string ids to audio clips and holds optional volume and pitch overrides for each
 * clip. Each lookup scans m_Ids in order and stops at the first match; null means there is no
 * entry or no override.
 */
using UnityEngine;
using Random = UnityEngine.Random;

namespace Core.Audios
{
    [CreateAssetMenu(menuName = "Core/Audio/Game Audios")]
    public class GameAudioSO : ScriptableObject
    {
        [SerializeField] private AudioIdentifier[] m_Ids;

        public AudioClip GetAudio(string id)
        {
            for (var i = 0; i < m_Ids.Length; i++)
            {
                if (m_Ids[i].IsIDEqualTo(id, out var result))
                {
                    return result;
                }
            }

            return null;
        }
        
        public float? GetVolume(AudioClip clip)
        {
            for (var i = 0; i < m_Ids.Length; i++)
            {
                if (m_Ids[i].Clip != clip)
                {
                    continue;
                }
                
                // Only the first entry with this clip is checked; if it has no custom volume,
                // later entries for the same clip are never reached.
                return !m_Ids[i].CustomVolume
                    ? null
                    : m_Ids[i].Volume;
            }

            return null;
        }
        
        public float? GetPitch(AudioClip clip)
        {
            for (var i = 0; i < m_Ids.Length; i++)
            {
                if (m_Ids[i].Clip != clip)
                {
                    continue;
                }

                // A new random pitch between PitchMin and PitchMax is drawn on every call, so
                // repeated plays of one clip vary.
                return !m_Ids[i].CustomPitch
                    ? null
                    : Random.Range(m_Ids[i].PitchMin, m_Ids[i].PitchMax);
            }

            return null;
        }
    }
}
