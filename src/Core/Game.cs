/*
 * Runs the game loop for the rest of the code. After the first scene loads, a persistent Game
 * object is created; each frame it raises static update, late-update and interval-based
 * slow-update events, then sets the time scale from the scene, pause, wave, tutorial and speed
 * state. Game also picks the UI language, either the saved one or one taken from the system
 * culture. Routine runs named coroutines per owner on one hidden persistent object. Platform hooks
 * into Game's slow update at subsystem registration, which happens before Game exists. Settings,
 * Internet and PlayerInfo are small static lookups.
 */
using System;
using System.Collections.Generic;
using Core.Main;
using GameplayInterface;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using I2.Loc;
using System.Data.Common;
using System.Globalization;

namespace Core
{
    /// <summary>
    /// Awake sets Instance and marks the object DontDestroyOnLoad, so the component made by Init
    /// survives scene changes and keeps raising the static events.
    /// </summary>
    public class Game : MonoBehaviour
    {
        public static Game Instance { get; private set; }
        /// <summary>
        /// Each read calls Resources.Load with this path and stores nothing; GetCastle, GetBuilding
        /// and GetTroop load the same asset the same way.
        /// </summary>
        public static GameEntitiesSO Entities => Resources.Load<GameEntitiesSO>("Entities/GameEntities");
        public static Entities.GlobalEntitySettingsSO EntitySettings => Resources.Load<Entities.GlobalEntitySettingsSO>("Entities/GlobalSettings");
        /// <summary>
        /// OnUpdate runs in Update every frame. OnLateUpdate runs in LateUpdate before the time
        /// scale is recomputed. OnSlowUpdate runs in Update once per SlowUpdateInterval of scaled
        /// time. OnDestroy sets all three to null.
        /// </summary>
        public static Action OnUpdate;
        public static Action OnLateUpdate;
        public static Action OnSlowUpdate;
        public static bool OnScreen;
        
        [SerializeField] private GameOptionsSo _config;
        [SerializeField] private Material m_BlurMat;
        /// <summary>
        /// Scaled Time.time after which the next slow update fires. It starts at 0, so the first
        /// Update with Time.time above 0 fires one. Scaled time does not advance while timeScale is
        /// 0, so slow updates pause along with the game.
        /// </summary>
        private float _nextSlow;

        #region Init
        /// <summary>
        /// Keeps Quit from calling Application.Quit more than once; Init clears it.
        /// </summary>
        private static bool _isQuitting;
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void Init()
        {
            // Reset before the Game component is added, so its Awake is what sets it true.
            OnScreen = false;
            // Adding components to an active GameObject runs their Awake at once, so Game.Awake
            // has finished, and OnScreen is true, before the next line runs.
            new GameObject("Game", typeof(Game), typeof(InputSystemUIInputModule));

            SetGameLanguage();
            _isQuitting = false;
        }
        

        /// <summary>
        /// Uses the saved language code when it is not blank. Otherwise it takes the current
        /// culture name up to the first dash, for example "pt-BR" becomes "pt", stores that and
        /// saves the settings. Finally it hands the code to the localization manager.
        /// </summary>
        public static void SetGameLanguage()
        {
            SaveSettings saveInstance = SaveSettings.Instance;

            if(string.IsNullOrWhiteSpace(saveInstance.LOCALIZATION_LANGUAGE))
            {
                string culture = CultureInfo.CurrentCulture.Name;

                if(culture.Contains("-"))
                {
                    culture = culture.Substring(0, culture.IndexOf("-"));
                }

                saveInstance.LOCALIZATION_LANGUAGE = culture;
                Save.Settings();
            }
            
            LocalizationManager.CurrentLanguage = saveInstance.LOCALIZATION_LANGUAGE;
        }
        #endregion

        #region Cheats
        /// <summary>
        /// Awake calls this on each start, so god mode, start wave and start coins from a previous
        /// session are back to false and 0 before play.
        /// </summary>
        public static void ResetCheats()
        {
            SaveSettings saveInstance = SaveSettings.Instance;

            saveInstance.GODLIKE_CHEAT_ENABLED = false;
            saveInstance.START_WAVE = 0;
            saveInstance.START_COINS = 0;
            Save.Settings();
        }
        #endregion

        private void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);

            ResetCheats();

            // A component added from code gets no inspector values, so for the object Init creates
            // both fields are null here and come from these Resources paths.
            if(m_BlurMat == null) m_BlurMat = Resources.Load<Material>("Materials/Blur");
            if(_config == null) _config = Resources.Load<GameOptionsSo>("Settings/GameOptionsSo");

            // The blur material is a shared asset, so its opacity is set back to 0 at startup.
            m_BlurMat.SetFloat("_BlurOpacity", 0);
            // vSyncCount must be 0 for Application.targetFrameRate to take effect.
            QualitySettings.vSyncCount = 0;
            Argument.Insert(_config.CustomArgs);
            Application.targetFrameRate = _config.TargetFramerate;

            OnScreen = true;
        }

        /// <summary>
        /// Frame rate from the last frame's unscaled delta. For example 0.02 s gives 50. Because
        /// the delta is unscaled, a timeScale of 0 does not change the reading.
        /// </summary>
        public static float GetFPS() => 1.0f / Time.unscaledDeltaTime;
        /// <summary>
        /// OnGUI can run several times per frame; the FPS label is drawn only while the saved
        /// SHOW_FPS flag is on.
        /// </summary>
        private void OnGUI()
        {
            var saveInstance = SaveSettings.Instance;

            if (saveInstance.SHOW_FPS)
            {
                GUIStyle text = new GUIStyle();
                text.fontSize = 20;
                text.normal.textColor = Color.white;
                GUI.Label(new Rect(10, 10, 100, 20), $"FPS: {GetFPS():F0}", text);
            }


        }

        /// <summary>
        /// Clearing the static events drops every subscriber, including Platform's SlowUpdate added
        /// before Game existed, so a later Game instance starts with none.
        /// </summary>
        private void OnDestroy()
        {
            OnUpdate = null;
            OnLateUpdate = null;
            OnSlowUpdate = null;
        }

        private void Update()
        {
            OnUpdate?.Invoke();

            // Example with an interval of 0.5: a slow update fires at the first frame after time
            // 0, then the next one only once Time.time passes that frame's time plus 0.5.
            if(Time.time > _nextSlow)
            {
                OnSlowUpdate?.Invoke();
                _nextSlow = Time.time + _config.SlowUpdateInterval;
            }
        }

        private void LateUpdate()
        {
            OnLateUpdate?.Invoke();
            // The time scale is set after OnLateUpdate listeners run, so state they change shows
            // up in the next frame's scaled deltas.
            UpdateSpeed();
        }
 
        public static void UpdateSpeed()
        {
            Time.timeScale = GetGameSpeed();
        }

        /// <summary>
        /// Checks run in order and the first match wins. Outside the "Gameplay" scene the speed is
        /// 1. With the pause menu open it is 0. With no running wave it is 1. In tutorial stage 1
        /// it is 0 when no allies are alive or exactly one enemy is, and 0.3 otherwise. Tutorial
        /// stage 3 gives 0. Otherwise the wave options pick fast, super fast or normal speed from
        /// the speed view setting. Example: tutorial stage 1 with 3 allies and 2 enemies gives 0.3.
        /// </summary>
        public static float GetGameSpeed()
        {
            if(Scene.GetActive().name != "Gameplay") return 1;
            else if(GameplayUI_PauseMenu.PauseMenuOnScreen) return 0;

            if(Wave.Data != null && Wave.Data.Running)
            {
                // Looked up on every call, so GameplayUI.Instance must exist whenever a wave is
                // running in the Gameplay scene.
                GameplayUI_Tutorial tutorial = GameplayUI.Instance.GetSubController<GameplayUI_Tutorial>();
                if(tutorial.IsPlaying && tutorial.Stage == 1) 
                {
                    if(Wave.AlliesAlive == 0 || Wave.EnemiesAlive == 1) return 0;
                    else return 0.3f;
                }
                else if(tutorial.IsPlaying && tutorial.Stage == 3) 
                {
                    return 0f;
                }

                if(GameplayUI_ChangeSpeedView.FastingForward == GameplayUI_ChangeSpeedView.Speed.Fast) return Wave.Options.FastSpeed;
                else if(GameplayUI_ChangeSpeedView.FastingForward == GameplayUI_ChangeSpeedView.Speed.SuperFast) return Wave.Options.SuperFastSpeed;

                return Wave.Options.NormalSpeed;
            }
            else return 1;
        }
        
        /// <summary>
        /// EventSystem ignores setting the object that is already selected, so clearing first makes
        /// obj go through deselect and select again even if it was selected.
        /// </summary>
        public static void SelectObject(GameObject obj)
        {
            if (obj == null) return;

            EventSystem eventSystem = EventSystem.current;
            eventSystem.SetSelectedGameObject(null);
            eventSystem.SetSelectedGameObject(obj);
        }

        public static void Quit()
        {
            if(_isQuitting) return;

            _isQuitting = true;
            Application.Quit();
        }

        public static void Log(object message)
        {
            Debug.Log(message);
        }

        public static void Log(object message, GameObject ifSelected)
        {
        }
 
        /// <summary>
        /// IsSubclassOf matches classes that derive from T at any depth, including abstract ones.
        /// It excludes T itself, and when T is an interface it does not match classes that
        /// implement it.
        /// </summary>
        public static Type[] GetSubTypesOf<T>()
        {
            Type type = typeof(T);
            List<Type> subclasses = new List<Type>();

            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                // GetTypes throws ReflectionTypeLoadException for an assembly with types that fail
                // to load; the types that did load are scanned from it.
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (System.Reflection.ReflectionTypeLoadException ex) { types = ex.Types; }
                foreach (var t in types)
                {
                    // ReflectionTypeLoadException.Types holds null for each type that failed to
                    // load, hence the null check.
                    if (t != null && t.IsSubclassOf(type)) subclasses.Add(t);
                }
                
            }
            return subclasses.ToArray();
        }

        public static void ForEach<T>(Action<T> method, params T[] targets) => targets.ForEach(method);
        /// <summary>
        /// Returns the params array itself, so passing an existing array gives back that same
        /// array.
        /// </summary>
        public static T[] CreateArray<T>(params T[] values) => values;

        #region Physics
        /// <summary>
        /// OverlapCircleNonAlloc writes hits into the first count slots of the array and stops when
        /// the array is full, so callers must read only up to count. A null mask uses the overload
        /// with Physics2D's default layers.
        /// </summary>
        public static (Collider2D[] colliders, int count) OvelapCircle(Vector2 position, float radius, int? mask = null)
        {
            Collider2D[] colliders = Main.GArray.Get<Collider2D>(1024);

            int count = mask == null 
                ? Physics2D.OverlapCircleNonAlloc(position, radius, colliders)
                : Physics2D.OverlapCircleNonAlloc(position, radius, colliders, mask.Value);

            return (colliders, count);
        }

        #endregion

        #region Properties
        public static string Desktop => Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        #endregion

        #region Itens
        /// <summary>
        /// "as" gives null when the named entry is a different kind of item.
        /// </summary>
        public static Itens.CastleSo GetCastle(string name) => Resources.Load<GameEntitiesSO>("Entities/GameEntities")[name] as Itens.CastleSo;
        public static Itens.BuildSo GetBuilding(string name) => Resources.Load<GameEntitiesSO>("Entities/GameEntities")[name] as Itens.BuildSo;
        public static Itens.TroopSo GetTroop(string name) => Resources.Load<GameEntitiesSO>("Entities/GameEntities")[name] as Itens.TroopSo;
        #endregion
    }
    /// <summary>
    /// Coroutines are keyed by owner and then by name, and starting a name again for the same owner
    /// stops the earlier run. Every coroutine runs on Routine's own MonoBehaviour, not on the
    /// owner, so it keeps running after the owner is destroyed unless it is stopped.
    /// </summary>
    public class Routine : MonoBehaviour
    {
        public static Routine Instance { get; set; }
        private static Dictionary<object, Dictionary<string, Coroutine>> m_Coroutines;

        #region Init
        public static void Initialize()
        {
            if (Instance != null) return;

            GameObject go = new GameObject("Instance: Routine");
            Instance = go.AddComponent<Routine>();
            DontDestroyOnLoad(go);
            m_Coroutines = new Dictionary<object, Dictionary<string, Coroutine>>();       
        }
        #endregion

        #region Press
        /// <summary>
        /// Uses the Routine instance as the owner, so these names share one space separate from
        /// every other owner's names.
        /// </summary>
        public static void Play(string name, System.Collections.IEnumerator coroutine)
        {
            Initialize();
            Play(name, coroutine, Instance);
        }

        /// <summary>
        /// <para>Play an Routine, if already exist stop then execute</para>
        /// </summary>
        /// <param name="name"></param>
        /// <param name="coroutine"></param>
        /// <param name="owner"></param>
        public static Coroutine Play(string name, System.Collections.IEnumerator coroutine, object owner)
        {
            Initialize();

            if (!m_Coroutines.TryGetValue(owner, out var coroutines))
            {
                coroutines = new Dictionary<string, Coroutine>();
                m_Coroutines.Add(owner, coroutines);
            }

            if (coroutines.TryGetValue(name, out var c))
            {
                if(c != null) Instance.StopCoroutine(c);
                coroutines.Remove(name);
            }

            // The entry stays in the map after the coroutine ends. Only Stop, a replacing Play,
            // StopAllFrom or StopAll removes it.
            return coroutines[name] = Instance.StartCoroutine(coroutine);
        }
        #endregion

        #region Stop
        public static void Stop(string name)
        {
            Initialize();
            Stop(name, Instance);
        }
        /// <summary>
        /// For an owner not yet seen, an empty name map is added and the method returns without
        /// stopping anything.
        /// </summary>
        public static void Stop(string name, object owner)
        {
            Initialize();

            if (!m_Coroutines.TryGetValue(owner, out var coroutines))
            {
                coroutines = new Dictionary<string, Coroutine>();
                m_Coroutines.Add(owner, coroutines);
            }

            if (!coroutines.TryGetValue(name, out var coroutine)) return;

            if(coroutine != null) Instance.StopCoroutine(coroutine);
            coroutines.Remove(name);
        }
        /// <summary>
        /// Stops and forgets every named coroutine of this owner; the owner key stays with an empty
        /// map.
        /// </summary>
        public static void StopAllFrom(object owner)
        {
            Initialize();

            if (!m_Coroutines.TryGetValue(owner, out var coroutines))
            {
                return;
            }

            coroutines.Foreach((name, coroutine) => {
                Instance.StopCoroutine(coroutine);
            });
            coroutines.Clear();
        }
        #endregion

        #region Progress
        /// <summary>
        /// Calls method once per frame with each value from Progress(duration, curve), then ends. A
        /// null method ends it at once.
        /// </summary>
        public static System.Collections.IEnumerator Progress(Action<float> method, float duration, AnimationCurve curve)
        {
            if (method is null)
                yield break;

            foreach (float item in new Progress(duration, curve))
            {
                method.Invoke(item);
                yield return null;
            }
        }
        /// <summary>
        /// Same as Progress, but takes its values from ProgressRealtime.
        /// </summary>
        public static System.Collections.IEnumerator ProgressRealtime(Action<float> method, float duration, AnimationCurve curve)
        {
            if (method is null)
                yield break;

            foreach (float item in new ProgressRealtime(duration, curve))
            {
                method.Invoke(item);
                yield return null;
            }
        }
        #endregion

        #region Stop All
        /// <summary>
        /// Stops every coroutine on the Routine object, including ones started directly on
        /// Instance, and forgets all keys. Instance is used without Initialize, so Routine must
        /// already have been initialized.
        /// </summary>
        public static void StopAll()
        {
            Instance.StopAllCoroutines();
            m_Coroutines.Clear();
        }
        #endregion
    }
    public static class Settings
    {
        private static UnityEngine.Audio.AudioMixer _mixer;
        public static UnityEngine.Audio.AudioMixer Mixer
        {
            // The UnityEngine.Object != check treats a destroyed mixer as null, so the asset is
            // loaded again. A mixer assigned through the setter is used instead of the loaded one.
            get => _mixer != null ? _mixer : (_mixer = Resources.Load<UnityEngine.Audio.AudioMixer>("Audio/Mixer"));
            set => _mixer = value;
        }
    }
    public static class Platform
    {
        #region Events
        private static void SteamSlowUpdate() { }
        private static void SteamLogin() { }
        private static void SteamEnableAchievement(string achievement) { }
        private static bool SteamHasAchievement() { return false; }

        private static void AppStoreSlowUpdate() { }
        private static void AppStoreLogin() { }
        private static void AppStoreEnableAchievement(string achievement) { }
        private static bool AppStoreHasAchievement() { return false; }

        private static void DiscordSlowUpdate() { }
        public static void DiscordLogin() { }
        private static void DiscordSetLabel(string label) { }

        private static void EpicGamesSteamSlowUpdate() { }
        private static void EpicGamesLogin() { }
        private static void EpicGamesEnableAchievement(string achievement) { }
        private static bool EpicGamesHasAchievement() { return false; }

        private static void GooglePlaySteamSlowUpdate() { }
        public static void GooglePlayLogin() { }
        public static void GooglePlayEnableAchievement(string achievement) { }
        public static bool GooglePlayHasAchievement() { return false; }
        #endregion

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void Init()
        {
            // Runs at subsystem registration, before Game.Init creates the Game object;
            // Game.OnDestroy later clears this subscription along with all others.
            Game.OnSlowUpdate += SlowUpdate;
            Application.wantsToQuit += Quitting;
        }

        static bool Quitting()
        {
            Game.OnSlowUpdate -= SlowUpdate;
            // Returning true lets the quit proceed; Application.wantsToQuit cancels quitting when
            // any handler returns false.
            return true;
        }

        public static void MultiplatformEvent(Action steam, Action epicGames, Action appStore, Action googlePlay)
        {
        }
        public static void MultiplatformEvent<T>(Action<T> steam, Action<T> epicGames, Action<T> appStore, Action<T> googlePlay, T value)
        {
        }
        public static T MultiplatformRequest<T>(Func<T> steam, Func<T> epicGames, Func<T> appStore, Func<T> googlePlay) => default;

        private static void SlowUpdate()
        {
            MultiplatformEvent(SteamSlowUpdate, EpicGamesSteamSlowUpdate, AppStoreSlowUpdate, GooglePlaySteamSlowUpdate);
        }

        public static void Login()
        {
            MultiplatformEvent(SteamLogin, EpicGamesLogin, AppStoreLogin, GooglePlayLogin);
        }

        public static void SetLabel(string label)
        {
        }

        public static void EnableAchievement(string achievement)
        {
            MultiplatformEvent(SteamEnableAchievement, EpicGamesEnableAchievement, AppStoreEnableAchievement, GooglePlayEnableAchievement, achievement);
        }

        public static bool HasAchievement()
        {
            return MultiplatformRequest(SteamHasAchievement, EpicGamesHasAchievement, AppStoreHasAchievement, GooglePlayHasAchievement);
        }
    }
    public static class Internet
    {
        /// <summary>
        /// Based only on Application.internetReachability, which reports the kind of network route
        /// available; Online and Offline are aliases of this.
        /// </summary>
        public static bool IsConnected => Application.internetReachability != NetworkReachability.NotReachable;
        public static bool IsLocal => Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool IsMobile => Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
        public static bool Online => IsConnected;
        public static bool Offline => !IsConnected;
    }
    public static class PlayerInfo
    {
        /// <summary>
        /// Takes the text between the first "(" and last ")" of the culture's native name; empty
        /// when there are no brackets.
        /// </summary>
        public static string GetUserLocation()
        {
            var nativeName = CultureInfo.CurrentCulture.NativeName;
            var start = nativeName.IndexOf("(");
            if (start == -1) return string.Empty;
            // Example: "English (United States)" has "(" at 8 and the last ")" at 22, so the
            // length is 22 - 8 - 1 = 13, giving "United States".
            var location = nativeName.Substring(start + 1, nativeName.LastIndexOf(")") - start - 1);

            return location;
        }
    }
}
