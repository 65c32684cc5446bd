/*
 * Exercises the game's audio layer end to end: ids played on pooled AudioSources that Audio.Get
 * finds again, mixer-group routing, a volume kept across a reboot, nickname reuse against forced
 * duplicates, the idle sweep of finished sources, a one-clip AudioPack pick, and
 * GameplayAudioManager's handling of an early wave end and of its own destruction. Each test boots
 * first and then advances time through Player.Step or GameplayScene.RunUntil.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using AudioType = Core.AudioType;
using Object = UnityEngine.Object;
using ScriptableObject = UnityEngine.ScriptableObject;

namespace Game.Tests
{
    /// <summary>J05: audio ids, pooled sources, mixer groups, volumes and the button sound links.</summary>
    public class AudioTests
    {
        [Fact]
        public void PlaysIdsOnPooledSourcesRoutedToTheMixerAndKeepsVolumes()
        {
            // The returned value is kept so that the second Boot below reuses the same persisted
            // state; the volume check depends on that.
            string persistent = Host.Boot();
            new GameObject("Menu audio", typeof(MainMenuAudioManager));
            var button = new GameObject("Button", typeof(Button)).GetComponent<Button>();
            Audio.LinkClickSFX("UI_ButtonClick", button);
            Audio.LinkHoverSFX("UI_ButtonHover", button);
            // One frame runs before the events fire; the checks below expect the menu music to be
            // playing after it.
            Player.Step(0.1f);
            button.onClick.Invoke();
            // The hover link must have added an EventTrigger to the button; otherwise GetComponent
            // gives null here and the test throws.
            button.GetComponent<EventTrigger>().OnPointerEnter(null);

            AudioSource music = Audio.Get("MenuMusic");
            // The id MenuMusic resolves to a clip named Music_MenuMusic on the Music group, while
            // the two UI ids below play clips named after the id itself.
            Assert.Equal(("Music_MenuMusic", "Music", true, true), (music.clip.name, music.outputAudioMixerGroup.name, music.loop, music.isPlaying));
            Assert.Equal(("Sfx", "UI_ButtonClick", "UI_ButtonHover"), (Audio.Get("Ambience").outputAudioMixerGroup.name, Audio.Get("UI_ButtonClick").clip.name, Audio.Get("UI_ButtonHover").clip.name));
            Audio.Stop("MenuMusic");
            Assert.False(music.isPlaying);

            Audio.SetVolume(-20f, AudioType.Music);
            // A fresh boot on the same persisted state: music keeps the -20 set above, and Sfx,
            // never set, reads 0.
            Host.Boot(persistent: persistent);
            Assert.Equal((-20f, 0f), (Audio.GetVolume(AudioType.Music), Audio.GetVolume(AudioType.Sfx)));
        }

        [Fact]
        public void NicknamesCollideUnlessForcedAndFinishedSourcesAreReleased()
        {
            Host.Boot();
            AudioSource first = Audio.Music("CalmMusic").SetLoopMode(AudioLoop.Enabled).Play();
            // A second Play under a nickname that is still playing hands back the same source
            // rather than a new one.
            Assert.Same(first, Audio.Music("CalmMusic").Play());
            // ForcePlay gets past that and yields a second source, named with one digit after the
            // nickname.
            AudioSource forced = Audio.Music("CalmMusic").SetLoopMode(AudioLoop.Enabled).ForcePlay();
            Audio.Sfx("Pit_Enter").Play();

            Assert.Equal((true, true), (first.isPlaying, forced.isPlaying));
            Assert.Matches("^Audio: CalmMusic[0-9]$", forced.name);
            // The idle sweep runs once a second of unscaled time, counted on from the last boot's.
            for (int i = 0; i < 100 && Audio.Get("Pit_Enter") != null; i++)
                Player.Step(1f);
            Assert.Null(Audio.Get("Pit_Enter"));
            // The sweep frees only the finished one-shot, and Get still returns the first looping
            // source, not the forced copy.
            Assert.Same(first, Audio.Get("CalmMusic"));

            var pack = ScriptableObject.CreateInstance<AudioPack>();
            pack.Clips = new[] { first.clip };
            // The pick runs on a worker thread with a 5 s wait, so a pick that never returns fails
            // instead of hanging the run. With one clip, passing that clip in must still give it
            // back.
            Task<AudioClip> pick = Task.Run(() => pack.Random(pack.First()));
            Assert.True(pick.Wait(5000) && pick.Result == first.clip);
        }

        [Fact]
        public void BattleMusicStaysSilentForAWaveEndedBeforeCombatAndAGoneManagerLeavesTheWaves()
        {
            GameplayScene.Boot();
            Wave.StartNewGame(0, GameplayScene.Kings, "Gameplay");
            Assert.True(GameplayScene.RunUntil(() => SceneManager.GetActiveScene().name == "Gameplay", 10));
            GameplayScene.Build();
            (Wave.PlayerKing.Scriptable.CalmMusicID, Wave.PlayerKing.Scriptable.BattleMusicID) = ("CalmMusic", "BattleMusic");
            var manager = new GameObject("GameplayAudioManager").AddComponent<GameplayAudioManager>();
            // The private fade length is set by reflection. A fade-in of one second would lift the
            // volume above 0 well inside the half-second window below.
            GameplayHud.SetField(manager, "m_BattleFadeDuration", 1f);
            Assert.True(GameplayScene.RunUntil(() => CardUI.State == UIState.Placing, 3));
            AudioSource battle = Audio.Get("BattleMusic");

            // As a paid diplomat does, the wave ends before any combat.
            Wave.EndWave(UIState.Shop, true);
            // RunUntil returns false when the condition never holds within 0.5 s, so the battle
            // source stays at volume 0 throughout.
            Assert.False(GameplayScene.RunUntil(() => battle.volume > 0f, 0.5f));

            Object.Destroy(manager.gameObject);
            Player.Step(0.1f);
            // Wave's private static End delegate is read by reflection. A null delegate counts as
            // having no handlers, and none may still target the destroyed manager.
            var end = (Delegate)typeof(Wave).GetField("End", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.DoesNotContain(end?.GetInvocationList() ?? new Delegate[0], call => ReferenceEquals(call.Target, manager));
        }
    }
}
