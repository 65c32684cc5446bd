using System;
using System.IO;
using Core.Scenes;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Core
{
    /// <summary>
    /// El wrapper para las diferentes funciones que hacen referencia a la escenas 
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// Un evento para saber si se cambio de escena
        /// </summary>
        public static event Action<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.Scene> ActiveSceneChanged;

        /// <summary>
        ///  El corutina que se usa para cambiar de escena 
        /// </summary>
        private static Coroutine m_LoadRoutine;
        
        /// <summary>
        /// Usado para verificar si una escena ya esta cargando
        /// </summary>
        private static bool _isLoading = false;

        /// <summary>
        /// Por cuestión de que me da flojera comprobar por path usare el nombre
        /// </summary>
        private static string[] _sceneNames;

        /// <summary>
        /// Implementación para que siempre se inicialize el evento ActiveSceneChanged
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        internal static void Init() {
            // Names are cached once before the first scene loads, so Contains can check
            // build-settings scenes by name without asking the scene manager each time.
            int sceneCount = SceneManager.sceneCountInBuildSettings;
            _sceneNames = new string[sceneCount];
            for (int i = 0; i < sceneCount; i++) {
                _sceneNames[i] = Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i));
            }
            // The handler only forwards to ActiveSceneChanged, so subscribers can attach or detach
            // at any time without touching the scene manager.
            SceneManager.activeSceneChanged += (x, y) => ActiveSceneChanged?.Invoke(x, y);
        }

        /// <summary> Regresa la escena que esta activa actualmente </summary>
        public static UnityEngine.SceneManagement.Scene GetActive() => SceneManager.GetActiveScene();
        
        /// <summary> Cambia la escena que esta activa actualmente </summary>
        public static void SetActive(UnityEngine.SceneManagement.Scene scene) => SceneManager.SetActiveScene(scene);
        
        /// <summary> Regresa una escena por su index en registro de escenas </summary>
        public static UnityEngine.SceneManagement.Scene GetAt(int index) => SceneManager.GetSceneAt(index);
        
        /// <summary> Regresa una escena por su index de en el build settings </summary>
        public static UnityEngine.SceneManagement.Scene GetByBuildIndex(int index) => SceneManager.GetSceneByBuildIndex(index);
        
        /// <summary> Regresa una escena por su nombre </summary>
        public static UnityEngine.SceneManagement.Scene GetByName(string name) => SceneManager.GetSceneByName(name);
        
        /// <summary> Regresa una escena por su path </summary>
        public static UnityEngine.SceneManagement.Scene GetByPath(string path) => SceneManager.GetSceneByPath(path);
        
        /// <summary> Se unen 2 escenas </summary>
        public static void Merge(UnityEngine.SceneManagement.Scene source, UnityEngine.SceneManagement.Scene destination) => SceneManager.MergeScenes(source, destination);
        
        /// <summary> Se mueve una game object de una escena a otra</summary>
        public static void SendToScene(GameObject obj, UnityEngine.SceneManagement.Scene destination) => SceneManager.MoveGameObjectToScene(obj, destination);
        
        /// <summary> El numero de escenas abiertas </summary>
        public static int SceneCount => SceneManager.sceneCount;
        
        /// <summary> un wrapper al unload de la escena </summary>
        public static AsyncOperation Unload(UnityEngine.SceneManagement.Scene scene) => SceneManager.UnloadSceneAsync(scene);
        
        /// <summary> un wrapper al CreateScene de la escena </summary>
        public static UnityEngine.SceneManagement.Scene Create(string name) => SceneManager.CreateScene(name);
        
        /// <summary> un wrapper al CreateScene de la escena </summary>
        public static UnityEngine.SceneManagement.Scene Create(string name, CreateSceneParameters param) => SceneManager.CreateScene(name, param);
        
        /// <summary> Usado para empezar una carga de la escena </summary>
        public static SceneLoadOperation Begin(string sceneName) => new SceneLoadOperation(sceneName);

        /// <summary>
        /// Usado para saber si la escena existe
        /// </summary>
        public static bool Contains(string scene) {
            // Linear scan over the build-settings scene names; the comparison is exact and
            // case-sensitive, and a null or empty name simply returns false.
            for (int i = 0; i < _sceneNames.Length; i++) {
                if (_sceneNames[i] == scene)
                    return true;
            }
            return false;
        }
        
        /// <summary> El metodo que se usa para cambiar de escena </summary>
        internal static void Load(SceneLoadOperation op) {
            // A second request during a load is dropped with a log, not queued.
            if (_isLoading) {
                Debug.Log("Another scene is already loading");
                return;
            }
            // Only scenes listed in build settings pass this check, so the coroutine never calls
            // LoadSceneAsync with an unknown name.
            if (!Contains(op.SceneName)) {
                Debug.Log($"The desired scene is not valid '{op.SceneName}'");
                return;
            }
            // Stopping the previous routine keeps two load sequences from driving the transition
            // overlay at once.
            if (!(m_LoadRoutine is null))
                Game.Instance.StopCoroutine(m_LoadRoutine);
            m_LoadRoutine = Game.Instance.StartCoroutine(LoadSceneImpl());
            System.Collections.IEnumerator LoadSceneImpl() {
                /* Comienza el pre tiempo de carga */
                yield return new WaitForSecondsRealtime(op.PreLoadDuration.TimeInSeconds);
                // The flag is raised only after the pre-load wait, so a second Load call made
                // during that wait still passes the guard.
                _isLoading = true;

                AsyncOperation aop = null;
                /* Carga la escena antes de la transition */
                if (op.LoadStyle == LoadStyle.BeforeTransition) {
                    // With activation held back, Unity stops reporting progress at 0.9, which is
                    // why the loop waits for 0.9 and then reports 1 by hand.
                    aop = SceneManager.LoadSceneAsync(op.SceneName);
                    aop.allowSceneActivation = false;
                    while (aop.progress < 0.9f) {
                        op.OnProgressUpdate?.Invoke(aop.progress);
                        yield return null;
                    }
                    op.OnProgressUpdate?.Invoke(1f);
                    yield return new WaitForSecondsRealtime(0.5f);
                }
                
                /* La transition */
                if (op.TransitionEnabled) {
                    // The screen is covered before the scene switches, so the switch itself is
                    // never visible.
                    Transition
                        .Begin(TransitionType.In)
                        .SetColor(op.TransitionColor)
                        .SetDuration(op.TransitionDuration)
                        .SetStyle(op.TransitionName)
                        .SetAnimationCurve(op.TransitionCurve)
                        .PlayNow();
                    yield return new WaitForSecondsRealtime(op.TransitionDuration);
                }
                else {
                    // With transitions disabled a half-second black fade still hides the switch;
                    // the custom curve is still passed through.
                    Transition
                        .Begin(TransitionType.In)
                        .SetColor(Color.black)
                        .SetDuration(0.5f)
                        .SetStyle(TransitionStyle.Fade)
                        .SetAnimationCurve(op.TransitionCurve)
                        .PlayNow();
                    yield return new WaitForSecondsRealtime(0.5f);
                }

                /* Cambia de escena si se pidio despues de la transition */
                Routine.StopAll();
                // Releasing activation here lets the preloaded scene become active while the
                // screen is covered.
                if (!(aop is null))
                    aop.allowSceneActivation = true;
                // The flag is cleared before the after-transition load, so a new Load call can be
                // accepted from this point on.
                _isLoading = false;
                if (op.LoadStyle == LoadStyle.AfterTransition) {
                    // In this mode activation is left enabled, so progress can still reach 0.9 and
                    // the switch can happen as soon as the load finishes.
                    aop = SceneManager.LoadSceneAsync(op.SceneName);
                    while (!(aop is null) && aop.progress < 0.9f) {
                        op.OnProgressUpdate?.Invoke(aop.progress);
                        yield return null;
                    }
                    op.OnProgressUpdate?.Invoke(1f);
                    yield return new WaitForSecondsRealtime(0.5f);
                }
                else yield return new WaitForSecondsRealtime(0.5f);

                // Extra time on the covered screen after the scene is loaded, before the reveal.
                yield return new WaitForSecondsRealtime(op.PostLoadDuration.TimeInSeconds);

                /* La transition */
                if (op.TransitionEnabled) {
                    Transition
                        .Begin(TransitionType.Out)
                        .SetColor(op.TransitionColor)
                        .SetDuration(op.TransitionDuration)
                        .SetStyle(op.TransitionName)
                        .SetAnimationCurve(op.TransitionCurve)
                        .PlayNow();
                    yield return new WaitForSecondsRealtime(op.TransitionDuration);
                }
                else {
                    Transition
                        .Begin(TransitionType.Out)
                        .SetColor(Color.black)
                        .SetDuration(0.5f)
                        .SetStyle(TransitionStyle.Fade)
                        .SetAnimationCurve(op.TransitionCurve)
                        .PlayNow();
                    yield return new WaitForSecondsRealtime(0.5f);
                }
                // OnComplete runs only after the reveal transition has finished playing.
                op.OnComplete?.Invoke();
            }
        }
    }
}
