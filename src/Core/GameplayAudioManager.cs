/*
 * Plays gameplay ambience plus the player king's calm and battle music as looping tracks, and
 * controls what is heard through volume fades. Start keeps each music track's initial volume as
 * its fade target, fades calm music in from silence and subscribes to wave events. When a wave
 * begins, battle music waits for combat before fading in; when the wave ends, battle music fades
 * out from its current level. Destruction unsubscribes and winds everything down.
 */
using System.Collections;
using UnityEngine;

namespace Core
{
    public class GameplayAudioManager : MonoBehaviour
    {
        private AudioSource m_Ambience;
        private AudioSource m_CalmMusic;
        private AudioSource m_BattleMusic;

        private float m_CalmMusicTargetVolume;
        private float m_BattleMusicTargetVolume;

        [Space]
        [SerializeField]
        private float m_CalmFadeDuration, m_BattleFadeDuration;


        private void Start()
        {
            m_Ambience = Audio.Sfx("Music_GameplayAmbience").SetNickname("Ambience").SetLoopMode(AudioLoop.Enabled).SetPriority(AudioPriority.AMBIENCE).ForcePlay();
            // A null music ID is passed on as an empty string.
            m_CalmMusic = Audio.Music(Wave.PlayerKing.Scriptable.CalmMusicID ?? "").SetNickname("CalmMusic").SetLoopMode(AudioLoop.Enabled).SetPriority(AudioPriority.MUSIC).ForcePlay();
            m_BattleMusic = Audio.Music(Wave.PlayerKing.Scriptable.BattleMusicID ?? "").SetNickname("BattleMusic").SetLoopMode(AudioLoop.Enabled).SetPriority(AudioPriority.MUSIC).ForcePlay();

            // Saved before the fades zero these volumes, so each fade knows the level to reach.
            m_CalmMusicTargetVolume = m_CalmMusic.volume;
            m_BattleMusicTargetVolume = m_BattleMusic.volume;


            Wave.Begin += WaveStart;
            Wave.End += WaveEnd;


            Routine.Play("FadeInCalmMusic", EnumFadeInCalmMusic());
        }
        private void WaveStart (WaveType waveType)
        {
            Routine.Play("FadeBattleMusic", EnumFadeInBattleMusic());
        }
        private void WaveEnd()
        {
            Routine.Play("FadeBattleMusic", EnumFadeOutBattleMusic());
        }

        private void OnDestroy()
        {
            Wave.Begin -= WaveStart;
            Wave.End -= WaveEnd;
            // Battle music is stopped outright, while calm music gets a one-second fade that stops
            // it afterwards.
            Routine.Stop("FadeBattleMusic");

            Routine.Stop("FadeInCalmMusic");
            Routine.Play("FadeCalmMusic", EnumFadeOutCalmMusic());
            
            Audio.Stop("Ambience");
            Audio.Stop("BattleMusic");
        }


        IEnumerator EnumFadeInCalmMusic ()
        {
            m_CalmMusic.volume = 0;
            // Battle music stays silent from here until a wave's combat fades it in.
            m_BattleMusic.volume = 0;

            foreach (float progress in new Progress(m_CalmFadeDuration))
            {
                m_CalmMusic.volume = Mathf.Lerp(0, m_CalmMusicTargetVolume, progress);
                yield return null;
            }
        }
        IEnumerator EnumFadeInBattleMusic ()
        {
            // Checked every frame, so the fade begins when combat starts rather than when the wave
            // begins.
            while (!Wave.Data.CombatOn)
                yield return null;

            m_BattleMusic.volume = 0;

            foreach (float progress in new Progress(m_BattleFadeDuration))
            {
                m_BattleMusic.volume = Mathf.Lerp(0, m_BattleMusicTargetVolume, progress);
                yield return null;
            }
        }

        IEnumerator EnumFadeOutBattleMusic()
        {
            // Fades from where the music is, which is silence when combat never started.
            float volume = m_BattleMusic.volume;
            foreach (float progress in new Progress(m_BattleFadeDuration))
            {
                m_BattleMusic.volume = Mathf.Lerp(volume, 0, progress);
                yield return null;
            }

            // Forces exact silence whatever the last progress value was.
            m_BattleMusic.volume = 0;
        }

        IEnumerator EnumFadeOutCalmMusic ()
        {
            // Uses a fixed one-second fade that starts from the stored target rather than the
            // current volume.
            foreach (float progress in new Progress(1))
            {
                m_CalmMusic.volume = Mathf.Lerp(m_CalmMusicTargetVolume, 0, progress);
                yield return null;
            }

            m_CalmMusic.volume = 0;

            Audio.Stop("CalmMusic");
        }
    }
}
