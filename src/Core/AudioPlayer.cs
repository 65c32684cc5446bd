/*
 * Plays its configured clip on request, or on Awake when m_PlayOnAwake is set, always as a forced
 * music-priority play built with Audio.Music.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Core
{
    public class AudioPlayer : MonoBehaviour
    {
        [SerializeField] private AudioType m_Type = AudioType.Music;

        [SerializeField] string     m_ClipName;
        [SerializeField] AudioClip  m_Clip;

        [Space]
        [SerializeField] bool m_PlayOnAwake;
        [SerializeField] AudioLoop  m_Loop;

        void Awake()
        {
            if (m_PlayOnAwake)
                Play();
        }

        public void Play()
        {
            var clipNameAvailable = !string.IsNullOrWhiteSpace(m_ClipName);
            // The switch has only a discard arm, so every m_Type builds the same operation and
            // only the nickname depends on it. A non-blank clip name is looked up instead of
            // m_Clip, and Music players share the nickname 'Music', so ForcePlay adds digits for
            // each extra one.
            _ = m_Type switch
            {
                
                _ =>
                (
                    clipNameAvailable ? 
                           Audio.Music(m_ClipName) :
                           Audio.Music(m_Clip))
                           .SetLoopMode(m_Loop).SetPriority(AudioPriority.MUSIC)
                           .SetNickname(m_Type == AudioType.Music ? "Music" :
                                        clipNameAvailable ? m_ClipName :
                                        m_Clip.name).ForcePlay()
            };
            
        }
    }
}
