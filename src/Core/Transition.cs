using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Scripting;

namespace Core {
    /// <summary>
    /// Una clase que sirve para mostrar un transition screen entre los pings de la escenas
    /// Nota: El constructor de esta clase es privado ya que el acceso es atreves de los metodos estaticos de <see cref="Transition"/>
    /// </summary>
    public class Transition : MonoBehaviour {
        /// <summary>
        /// Presets are keyed by class name, which is the string SetStyle has to match.
        /// </summary>
        internal static Dictionary<string, TransitionPreset> Transitions;

        /// <summary> El singleton de Transition </summary>
        internal static Transition Instance;
        
        /// <summary> El overlay del efecto que controla el tiempo </summary>
        private static Coroutine _currentTransition;
        
        /// <summary> La variable usada para determinar si hay una transition en curso </summary>
        private static bool _isTransitioning;
        
        /// <summary> La variable usada para determinar si la screen ya encubre toda la pantalla </summary>
        private static bool _transitionOnScreen;
        
        /// <summary> El Rect del overlay que esta siendo usado para la transition </summary>
        private static Rect _targetRect;
        
        /// <summary> El Color del overlay que esta siendo usado para la transition </summary>
        private static Color _targetColor;
        
        /// <summary> una imagen en negro que esta siendo dibujada atreves del OnGUI </summary>
        private static Texture2D _blackBoxTexture;
        
        /// <summary> Hacer que el constructor sea privado para un acceso unico a los metodos estaticos </summary>
        private Transition() { }
        
        /// <summary>
        /// This runs after the first scene loads, so a transition requested before that point finds
        /// no instance and no presets.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        internal static void Init() {
            // Static fields are reset explicitly so that state left over from an earlier play
            // session in the editor is cleared.
            Instance = null;
            _isTransitioning = false;
            _transitionOnScreen = false;
            _targetRect = default;
            _targetColor = Color.clear;
            _blackBoxTexture = null;
            Transitions = new Dictionary<string, TransitionPreset>();
            GameObject obj = new GameObject("Transition");
            Instance = obj.AddComponent<Transition>();
            DontDestroyOnLoad(obj);

            // Every subclass of TransitionPreset in that assembly is created by reflection, so
            // each one needs a public parameterless constructor.
            var types = Assembly.GetAssembly(typeof(TransitionPreset))
                .GetTypes()
                .Where(t => t.IsSubclassOf(typeof(TransitionPreset)))
                .ToArray();
            for (int i = 0; i < types.Length; i++) {
                Register(types[i].Name, (TransitionPreset)Activator.CreateInstance(types[i]));
            }
        }
        
        /// <summary> Okay.. T'y aqui agarro el textura de la screen preestablecida </summary>
        private void Awake() {
            // Instance is already set by the time AddComponent runs Awake, so the texture is never
            // loaded in this path.
            if (Instance != null)
                return;
            _blackBoxTexture = Resources.Load<Texture2D>("Shapes/Square");
        }
        
        /// <summary>
        /// Aqui puedo manipular el interfaz que es el que tapa o no toda la pantalla
        /// por ejemplo, para manipular como luce todo
        /// </summary>
        private void OnGUI() {
            GUI.color = _targetColor;
            // This draws every frame, even when the color is clear and no transition is running.
            GUI.DrawTexture(_targetRect, _blackBoxTexture);
        }

        #region STATIC METHODS

        /// <summary>
        /// El inicio de la corutina, regresa una interfaz para que se configure esa instancia de para la transición
        /// </summary>
        /// <param name="type">Si es para entrar a la transition o salir de la transition</param>
        /// <returns>Devuelve la interfaz para configurar la transión</returns>
        public static ITransitionConfiguration Begin(TransitionType type) => new TransitionOperation(type);

        /// <summary>
        /// Override del rect que esta usando las corutinas de Transition
        /// </summary>
        /// <param name="rect">El nuevo rect</param>
        /// <param name="color">El nuevo color</param>
        public static void Override(Rect rect, Color color) {
            // Override stops a running transition first so the coroutine does not overwrite the
            // new rect and color on its next frame.
            if (_isTransitioning)
                Cancel();
            _targetRect = rect;
            _targetColor = color;
        }

        /// <summary>
        /// Best practice, Pasar el objeto mediante funciones, crear los metodos necesarios para que se ejecute esta funcion
        /// al final
        /// </summary>
        internal static void Begin(TransitionOperation to) {
            // An unknown style name logs a warning and plays nothing, so callers that then wait
            // for the duration wait behind no overlay.
            if (!Transitions.TryGetValue(to.Name, out var preset)) {
                Debug.LogWarning($"No transition '{to.Name}' found");
                return;
            }

            System.Collections.IEnumerator TransitionImpl() {
                /* Setear las propiedades iniciales de la transition */
                _isTransitioning = true;
                // Recorded when the coroutine starts, not when Begin is called.
                _transitionOnScreen = to.Type == TransitionType.In;
                // Presets share one static set of start properties, so starting any preset
                // replaces the start properties for all of them.
                preset.Begin(new TransitionProperties(to.Color, _targetRect));
                Func<float, TransitionProperties> GetProperties = to.Type == TransitionType.In ? preset.In : preset.Out;

                /* Empezar el progress bar */
                ProgressRealtime progress = to.Curve is null ? 
                    new ProgressRealtime(to.Duration) : 
                    new ProgressRealtime(to.Duration, to.Curve);
                
                /* Empezar a actualizar la transition y correr el loop hasta que prog sea 1 */
                TransitionProperties prop = GetProperties(0);
                // The loop yields once per frame until the realtime progress finishes, so it keeps
                // running while the game is paused with timeScale set to 0.
                foreach (float tick in progress) {
                    to.Progress = tick;
                    to.OnProgressUpdate?.Invoke(to.Progress);

                    /* Actualizar la transition */
                    prop = GetProperties(to.Progress);
                    _targetColor = prop.Background;
                    _targetRect.Set(prop.Position.x, prop.Position.y, prop.Size.x, prop.Size.y);
                    yield return null;
                }
                /* Actualizar la transition como finalizada */
                prop = GetProperties(1);
                // Out always ends fully clear and In always ends fully opaque, whatever the final
                // color the preset returns.
                _targetColor = to.Type == TransitionType.Out ? Color.clear : prop.OpaqueBackground;
                _targetRect.Set(prop.Position.x, prop.Position.y, prop.Size.x, prop.Size.y);
                to.OnProgressUpdate?.Invoke(1f);
                to.OnComplete?.Invoke();
                _isTransitioning = false;
            }

            // The routine is started under the name "Transition" and kept in _currentTransition
            // for Cancel.
            _currentTransition = Routine.Play("Transition", TransitionImpl(), Instance);
        }

        /// <summary>
        /// Registrar una transition preset por su nickname
        /// </summary>
        public static void Register(string nickName, TransitionPreset preset) {
            // When a name is already taken the first registration is kept and later ones are
            // silently ignored.
            if (Transitions.ContainsKey(nickName))
                return;
            Transitions.Add(nickName, preset);
        }

        /// <summary>
        /// En intercambio, se usa para deregistrar los objetos.
        /// Nota: no hay limite para Registrar o Deregistrar transitions
        /// </summary>
        public static void Unregister(string nickName) {
            if (!Transitions.ContainsKey(nickName))
                return;
            Transitions.Remove(nickName);
        }

        /// <summary>
        /// Se usa para cancelar una transition si ocurre el caso de que se quiera hacer un override
        /// </summary>
        public static void Cancel() {
            // Does nothing unless a tracked coroutine exists; the overlay keeps its last rect and
            // color after a cancel.
            if(!_isTransitioning || _currentTransition is null)
                return;

            Routine.Instance.StopCoroutine(_currentTransition);
            _currentTransition = null;
            _isTransitioning = false;
        }
        
        #endregion
    }

    /// <summary>
    /// Una clase abstracta que sirve como motor para los diferentes tipos de transition
    /// </summary>
    [Preserve]
    public abstract class TransitionPreset {
        /// <summary>
        /// This is static, so it is shared by every preset instance and subclass.
        /// </summary>
        protected static TransitionProperties _startProperties;

        /// <summary> Usado para iniciar la transition </summary>
        public void Begin(TransitionProperties startProperties) => _startProperties = startProperties;
        public abstract TransitionProperties In(float Progress);
        public abstract TransitionProperties Out(float Progress);
        public abstract TransitionProperties Finalize(TransitionType type);

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void Init() {
        }
    }

    /// <summary> Un struct usado para manipular la transition </summary>
    public struct TransitionProperties {
        public Vector2 Size;
        public Vector2 Position;
        public Color Background;
        /// <summary>
        /// Same RGB with alpha forced to 1; OpaqueBackground and TransparentBackground are the two
        /// fade endpoints.
        /// </summary>
        public Color OpaqueBackground => new Color(Background.r, Background.g, Background.b, 1f);
        public Color TransparentBackground => new Color(Background.r, Background.g, Background.b, 0f);

        public TransitionProperties(Color background, Rect rect) {
            Size = rect.size;
            Position = rect.position;
            Background = background;
        }

        public TransitionProperties(Color background, Vector2 size, Vector2 position) {
            Size = size;
            Position = position;
            Background = background;
        }
    }
}
