/*
 * Starts looping menu ambience and menu music when the menu loads, then fades the music in from
 * silence over the serialized duration.
 */
using System.Collections;
using UnityEngine;

namespace Core
{
    public class MainMenuAudioManager : MonoBehaviour
    {
        private AudioSource m_AmbienceSource;
        private AudioSource m_MusicSource;

        private float m_MenuMusicTargetVolume;

        [SerializeField]
        private float m_MusicFadeDuration;

        private void Start()
        {
            m_AmbienceSource = Audio.Sfx("Music_MenuAmbience").SetNickname("Ambience").SetLoopMode(AudioLoop.Enabled).SetPriority(AudioPriority.AMBIENCE).ForcePlay();
            m_MusicSource = Audio.Music("Music_MenuMusic").SetNickname("MenuMusic").SetLoopMode(AudioLoop.Enabled).SetPriority(AudioPriority.MUSIC).ForcePlay();

            // The music's starting volume becomes the fade target before the fade sets it to zero.
            m_MenuMusicTargetVolume = m_MusicSource.volume;


            Routine.Play("FadeMenuMusic", EnumFadeInMenuMusic());
        }

        private void OnDestroy()
        {
            // Only the ambience is stopped on destroy; this class never stops the menu music.
            Audio.Stop("Ambience");
        }

        IEnumerator EnumFadeInMenuMusic()
        {
            m_MusicSource.volume = 0;

            foreach (float progress in new Progress(m_MusicFadeDuration))
            {
                m_MusicSource.volume = Mathf.Lerp(0, m_MenuMusicTargetVolume, progress);
                yield return null;
            }
        }

    }
}
