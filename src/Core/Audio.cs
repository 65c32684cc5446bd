/*
 * Plays pooled AudioSource objects for the whole game and keeps the master, music and sfx mixer
 * volumes in step with saved settings. Init runs after the first scene loads. It builds one
 * persistent holder object carrying this component, loads the audio repository and the mixer,
 * applies the saved volumes and creates the source pool. Callers build an AudioPlayOperation
 * through Sfx, Music, Master or Begin, and its Play hands it back to the internal Play. That
 * method takes a pooled source, configures it and registers it under a nickname. LateUpdate
 * returns sources that stopped playing to the pool every few seconds, and the Stop methods release
 * sources early.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Pool;
using UnityEngine.UI;
using Core.Audios;

namespace Core
{
    /// <summary>
    /// Audio holder and operator for the scene..
    /// 
    /// </summary>
    public class Audio : MonoBehaviour
    {
        #region Static
        /// <summary>
        /// Instance of audios repositories game data.
        /// </summary>
        private static Core.Audios.GameAudioSO m_Audios;
        internal static AudioPack DefaultSettings;

        /// <summary>
        /// Seconds between DisableUnused passes in LateUpdate; SetUpdateCooldown keeps it at 0.5 or
        /// more.
        /// </summary>
        static float _updateCooldown = 1f;

        /// <summary>
        /// If the audio object is already instantiated and only one object of this class can exist.
        /// </summary>
        private static bool _instantiated;

        /// <summary>
        /// List of sources.
        /// </summary>
        private static List<AudioSource> _sources;

        /// <summary>
        /// Next time when something is updated.
        /// </summary>
        private static float _nextUpdate;

        /// <summary>
        /// Audio source pool.
        /// </summary>
        private static Core.Audios.SourcePool _pool;
        /// <summary>
        /// Audio object holder.
        /// </summary>
        public static Transform Holder;

        /// <summary>
        /// Mixer.
        /// </summary>
        private static AudioMixer _mixer;
        /// <summary>
        /// Sfx mixer group.
        /// </summary>
        internal static AudioMixerGroup SfxMixer;
        /// <summary>
        /// Music mixer group.
        /// </summary>
        internal static AudioMixerGroup MusicMixer;
        /// <summary>
        /// Master mixer group.
        /// </summary>
        internal static AudioMixerGroup MasterMixer;

        /// <summary>
        /// <inheritdoc cref="SfxVolume"/>
        /// </summary>
        static float m_Sfx;
        /// <summary>
        /// <inheritdoc cref="MusicVolume"/>
        /// </summary>
        static float m_Music;
        /// <summary>
        /// <inheritdoc cref="MasterVolume"/>
        /// </summary>
        static float m_Master;

        public static void SetUpdateCooldown(float cooldown)
        {
            // Clamps to a floor of half a second, so 0.2 becomes 0.5 while 2 stays 2.
            _updateCooldown = cooldown < 0.5f ? 0.5f : cooldown;
        }

        /// <summary>
        /// Connects audio repositories and creates default object.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        internal static void Init()
        {
            // Any failure here is rethrown as one Exception carrying the original text, including
            // a name with no matching group, where index 0 of an empty array throws. When that
            // happens, the pool and the quit hook below are never set up.
            try
            {
                // Cleared before AddComponent because adding the component runs Awake at once, and
                // that Awake must see false so this first instance survives and sets the flag.
                _instantiated = false;
                m_Audios = Resources.Load<Audios.GameAudioSO>("Audio/GameAudios");

                // The holder owns this component and is also the parent of every pooled source
                // (see OnCreate), so keeping it across scene loads keeps the sources too.
                Holder = new GameObject("Audio").transform;
                Holder.gameObject.AddComponent<Audio>();
                DontDestroyOnLoad(Holder.gameObject);

                _mixer = Resources.Load<AudioMixer>("Audio/Mixer");
                if (_mixer == null)
                    throw new NullReferenceException("Could not find mixer. Create at Resources/Audios/Mixer");

                // Each group is the first result FindMatchingGroups returns for that name.
                SfxMixer    = _mixer.FindMatchingGroups("Sfx")[0];
                MusicMixer  = _mixer.FindMatchingGroups("Music")[0];
                MasterMixer = _mixer.FindMatchingGroups("Master")[0];
                // Runs only after the mixer is assigned, because SetVolume writes into it.
                Load();

            }
            catch (Exception ex)
            {
                throw new Exception($"Error while trying to find mixer groups: {ex}");
            }

            // The pool uses the four callbacks below to create, activate, stop and destroy
            // sources.
            _pool = new Audios.SourcePool(OnCreate, OnGet, OnRelease, OnDestroy, true, 10, 10000);

            // Quit unsubscribes itself and returns true, so this hook does not hold back closing.
            Application.wantsToQuit += Quit;
        }

        #region Quit
        internal static bool Quit()
        {
            // Destroying the holder also destroys every pooled source parented under it.
            Destroy(Holder.gameObject);
            Application.wantsToQuit -= Quit;
            return true;
        }
        #endregion

        #region Unity
        internal void Awake()
        {
            // Any later Audio component, added while the flag is set, destroys its own GameObject
            // and leaves the first one in charge.
            if (_instantiated)
            {
                Debug.Log($"[AUDIO] Object is already instantiated, destroying copy...");
                Destroy(gameObject);

                return;
            }

            _instantiated = true;
        }
        internal void LateUpdate()
        {
            // Uses unscaled time so the sweep continues while Time.timeScale is 0; with a cooldown
            // of 1, a pass at 3.2 s schedules the next for 4.2 s.
            if (Time.unscaledTime < _nextUpdate)
                return;

            _nextUpdate = Time.unscaledTime + _updateCooldown;
            DisableUnused();
        }
        #endregion

        #region Pool
        private static AudioSource OnCreate()
        {
            // Each new source gets its own GameObject under the holder, so it shares the holder's
            // lifetime.
            var audio = new GameObject("Audio", typeof(AudioSource)).transform;
            audio.parent = Holder;

            return audio.GetComponent<AudioSource>();
        }
        private static void OnGet(AudioSource source) => source.gameObject.SetActive(true);
        private static void OnRelease(AudioSource source)
        {
            // Stopped before being deactivated so a reused source starts silent.
            source.Stop();
            source.gameObject.SetActive(false);
        }
        private static void OnDestroy(AudioSource source) => Destroy(source.gameObject);
        #endregion

        /// <summary>
        /// Disables a unused <see cref="AudioSource"/>.
        /// </summary>
        private static void DisableUnused()
        {
            // Releases every active source whose isPlaying is false, which covers finished clips
            // and sources stopped through Stop(string nickname).
            for (int i = 0; i < _pool.ActiveCount; i++)
            {
                if (_pool.Actives[i].isPlaying)
                    continue;

                _pool.Release(_pool.Actives[i]);
                // Steps back so index i is checked again, since ActiveCount is reread each pass
                // and the next source may now occupy slot i.
                i--;
            }
        }
        #endregion

        #region API
        /// <summary>
        /// <inheritdoc cref="m_Sfx"/>
        /// </summary>
        public static float SfxVolume => m_Sfx;
        /// <summary>
        /// <inheritdoc cref="m_Music"/>
        /// </summary>
        public static float MusicVolume => m_Music;
        /// <summary>
        /// <inheritdoc cref="m_Master"/>
        /// </summary>
        public static float MasterVolume => m_Master;


        #region Get and Set
        /// <summary>
        /// Writes the value to three places: the cached field behind the matching volume property,
        /// the saved settings object, and the mixer parameter named after the type. Save.Settings
        /// then persists it, even for a type outside the three cases.
        /// </summary>
        public static void SetVolume(float volume, AudioType type = AudioType.Master)
        {
            var gameData = SaveSettings.Instance;
            switch (type)
            {
                case AudioType.Master:
                    m_Master = volume;
                    gameData.AUDIO_MASTER_VOLUME = volume;
                    _mixer.SetFloat("Master", volume);
                    break;
                case AudioType.Music:
                    m_Music = volume;
                    gameData.AUDIO_MUSIC_VOLUME = volume;
                    _mixer.SetFloat("Music", volume);
                    break;
                case AudioType.Sfx:
                    m_Sfx = volume;
                    gameData.AUDIO_SFX_VOLUME = volume;
                    _mixer.SetFloat("Sfx", volume);
                    break;
            }

            Save.Settings();
        }

        /// <summary>
        /// Reads the mixer parameter rather than the cached fields; a type outside the three cases
        /// returns 0.
        /// </summary>
        public static float GetVolume(AudioType type)
        {
            float volume = 0;
            switch (type)
            {
                case AudioType.Master:
                    _mixer.GetFloat("Master", out volume);
                    break;
                case AudioType.Music:
                    _mixer.GetFloat("Music", out volume);
                    break;
                case AudioType.Sfx:
                    _mixer.GetFloat("Sfx", out volume);
                    break;
            }
            return volume;
        }

        /// <summary>
        /// Returns null when no active source is registered under the nickname.
        /// </summary>
        public static AudioSource Get(string nickname)
        {
            if (!_pool.NicknameActives.Forward.Contains(nickname))
                return null;

            return _pool.NicknameActives.Forward[nickname];
        }
        #endregion

        #region Play
        internal static AudioSource Play(AudioPlayOperation pop, bool force = false)
        {
            // A source is taken before the nickname check, so a non-forced clash returns this
            // source to the pool and hands back the one already playing.
            var source = _pool.Get();

            // The clip name is the alternative to pop.Nickname passed to HasValue.
            string nickname = pop.Nickname.HasValue(pop.Clip.name);
            if (!force && _pool.NicknameActives.Forward.Contains(nickname))
            {
                Debug.LogWarning($"Already playing audio with name: '{nickname}'");
                _pool.Release(source);
                // Returns the source already playing under that nickname.
                return _pool.NicknameActives.Forward[nickname];
            }
            else if (force)
            {
                // Appends one random digit per clash until the name is free, e.g. 'Music' taken
                // gives 'Music4', and if that is also taken, 'Music47'.
                while (_pool.NicknameActives.Forward.Contains(nickname))
                    nickname += UnityEngine.Random.Range(0, 10);
            }


            source.clip = pop.Clip;
            // Covers the three AudioType values; with no discard arm, any other value makes the
            // switch expression throw.
            source.outputAudioMixerGroup =
                pop.Type switch
                {
                    Core.AudioType.Master => MasterMixer,
                    Core.AudioType.Music => MusicMixer,
                    Core.AudioType.Sfx => SfxMixer,
                };

            source.loop = pop.Loop.HasValue(false);
            // Volume and pitch use the repository's per-clip value, or 1 when that lookup returns
            // null.
            source.volume = pop.Volume.HasValue(m_Audios.GetVolume(pop.Clip) ?? 1);
            source.pitch = pop.Pitch.HasValue(m_Audios.GetPitch(pop.Clip) ?? 1);
            source.spread = pop.Spread.HasValue(0);
            source.dopplerLevel = pop.Doppler.HasValue(0);
            source.panStereo = pop.StereoPan.HasValue(0);
            source.transform.position = pop.Position.HasValue(Vector3.zero);
            source.minDistance = pop.MinDistance.HasValue(1f);
            source.maxDistance = pop.MaxDistance.HasValue(500f);
            source.spatialBlend = pop.SpatialBlend.HasValue(0f);
            source.rolloffMode = pop.RollofMode.HasValue(AudioRolloffMode.Logarithmic);
            source.priority = pop.Priority.HasValue(128);

            source.gameObject.name = $"Audio: {nickname}";
            // Registered before playing so Get, Stop(nickname) and later clash checks can find it.
            _pool.NicknameActives.Add(nickname, source);
            source.Play();

            return source;
        }

        /// <summary>
        /// The factories only build an operation, and nothing plays until its Play or ForcePlay.
        /// The string overloads look the clip up by id in the repository; the pack overloads copy
        /// the pack's settings.
        /// </summary>
        public static AudioPlayOperation Sfx(AudioClip clip) => new(clip, AudioType.Sfx);
        public static AudioPlayOperation Music(AudioClip clip) => new(clip, AudioType.Music);
        public static AudioPlayOperation Master(AudioClip clip) => new(clip, AudioType.Master);

        public static AudioPlayOperation Sfx(string id) => new(m_Audios.GetAudio(id), AudioType.Sfx);
        public static AudioPlayOperation Music(string id) => new(m_Audios.GetAudio(id), AudioType.Music);
        public static AudioPlayOperation Master(string id) => new(m_Audios.GetAudio(id), AudioType.Master);

        public static AudioPlayOperation Sfx(AudioPack pack) => new(pack, AudioType.Sfx);
        public static AudioPlayOperation Music(AudioPack pack) => new(pack, AudioType.Music);
        public static AudioPlayOperation Master(AudioPack pack) => new(pack, AudioType.Master);

        public static AudioPlayOperation Begin(AudioClip clip, AudioType type) => new(clip, type);
        public static AudioPlayOperation Begin(AudioPack pack, AudioType type) => new(pack, type);
        public static AudioPlayOperation Begin(string id, AudioType type) => new(m_Audios.GetAudio(id), type);
        #endregion

        #region Stop
        public static void StopAll()
        {
            // Releases the source at index 0 until ActiveCount is 0, each going through OnRelease.
            while (_pool.ActiveCount > 0)
                _pool.Release(_pool.Actives[0]);
        }

        public static void Stop(string nickname)
        {
            // A lone string argument binds to this overload rather than Stop(string, bool),
            // because C# prefers the candidate that needs no default argument. The source is
            // stopped and unregistered but stays in the active list until the next DisableUnused
            // pass releases it.
            if (!_pool.NicknameActives.Forward.Contains(nickname))
                return;

            _pool.NicknameActives.Forward[nickname].Stop();
            _pool.NicknameActives.Remove(nickname);
        }
        /// <summary>
        /// Stops a With the set <paramref name="clip"/> name. 
        /// </summary>
        /// <param name="clip"> Audio clip that will be used to find sources. </param>
        /// <param name="all"> While the loop will continue and stop all <see cref="AudioSource"/> that matches the predict. </param>
        public static void Stop(string clip, bool all = false)
        {
            // Compares clip names and releases only the first match unless all is true; after each
            // release the index steps back so no source is skipped.
            for (int i = 0; i < _pool.ActiveCount; i++)
            {
                if (_pool.Actives[i].clip.name != clip)
                    continue;

                _pool.Release(_pool.Actives[i]);
                if (!all)
                    break;
                i--;
            }
        }
        /// <summary>
        /// Stops all the set <paramref name="clip"/>.
        /// </summary>
        /// <param name="clip"> Audio clip that will be used to find sources. </param>
        /// <param name="all"> While the loop will continue and stop all <see cref="AudioSource"/> that matches the predict. </param>
        public static void Stop(AudioClip clip, bool all = false)
        {
            // Same scan as the name overload, but it compares the AudioClip reference.
            for (int i = 0; i < _pool.ActiveCount; i++)
            {
                if (_pool.Actives[i].clip != clip)
                    continue;

                _pool.Release(_pool.Actives[i]);
                if (!all)
                    break;
                i--;
            }
        }

        /// <summary>
        /// Stops a <see cref="AudioSource"/> that match the predict.
        /// </summary>
        /// <param name="all"> While the loop will continue and stop all <see cref="AudioSource"/> that matches the predict. </param>
        public static void Stop(Predicate<AudioSource> predicate, bool all = false)
        {
            for (int i = 0; i < _pool.ActiveCount; i++)
            {
                // The predicate runs on each active source in order until a match is found, or on
                // every source when all is true.
                if (!predicate.Invoke(_pool.Actives[i]))
                    continue;

                _pool.Release(_pool.Actives[i]);
                if (!all)
                    break;
                i--;
            }
        }
        #endregion

        /// <summary>
        /// Load settings.
        /// </summary>
        static void Load()
        {
            // Copies saved volumes into the fields and pushes each through SetVolume so the mixer
            // matches; this also writes them back and calls Save.Settings once per type.
            var gameData = SaveSettings.Instance;
            m_Sfx = gameData.AUDIO_SFX_VOLUME;
            m_Music = gameData.AUDIO_MUSIC_VOLUME;
            m_Master = gameData.AUDIO_MASTER_VOLUME;

            SetVolume(m_Master, AudioType.Master);
            SetVolume(m_Music, AudioType.Music);
            SetVolume(m_Sfx, AudioType.Sfx);

        }
        #endregion


        #region Custom Functions
        public static void LinkHoverSFX(string id, params Button[] buttons)
        {
            // Gives the same sound id to each button passed; LinkClickSFX does the same for
            // clicks.
            buttons.ForEach(x => x.SetHoverSFX(id));
        }
        public static void LinkClickSFX(string id, params Button[] buttons)
        {
            buttons.ForEach(x => x.SetClickSFX(id));
        }
        #endregion
    }

}
