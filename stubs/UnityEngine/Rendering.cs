// Stand-in for the Unity engine (UnityEngine): renderers, materials, textures, sprites, particles, animators,
// cameras and canvas groups. Nothing is drawn: each keeps its state plainly.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    /// <summary>A blank texture; art the game loads by path is a placeholder of this kind.</summary>
    public class Texture2D : Texture
    {
        internal Texture2D()
        {
        }
    }

    public sealed class Sprite : Object
    {
        internal Sprite()
        {
        }
    }

    /// <summary>A material's named float and colour properties.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

        internal Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
        }

        public float GetFloat(string name) => m_Floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetFloat(string name, float value) => m_Floats[name] = value;
        public Color GetColor(string name) => m_Colors.TryGetValue(name, out Color c) ? c : Color.white;
        public void SetColor(string name, Color value) => m_Colors[name] = value;
    }

    public class Renderer : Component
    {
        private Material m_SharedMaterial;
        [NonSerialized] private bool m_Instanced;

        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        /// <summary>The renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!m_Instanced)
                {
                    // The copy keeps the source material's name here; Unity adds an " (Instance)"
                    // suffix to a renderer's instanced material.
                    m_SharedMaterial = m_SharedMaterial != null ? new Material(m_SharedMaterial) : new Material { name = "Default" };
                    m_Instanced = true;
                }
                return m_SharedMaterial;
            }
            set
            {
                m_SharedMaterial = value;
                m_Instanced = true;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        /// <summary>
        /// A new LineRenderer has no positions here, while one added in Unity starts with two.
        /// </summary>
        private Vector3[] m_Positions = new Vector3[0];

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        public int positionCount
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, Math.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
    }

    public enum ParticleSystemStopAction
    {
        None = 0,
        Disable = 1,
        Destroy = 2,
    }

    /// <summary>Plays and stops; nothing is emitted. A stop with stopAction Destroy destroys the object.</summary>
    public sealed class ParticleSystem : Component
    {
        private ParticleSystemStopAction m_StopAction;

        public struct MainModule
        {
            private readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system) => m_System = system;

            public ParticleSystemStopAction stopAction
            {
                get => m_System.m_StopAction;
                set => m_System.m_StopAction = value;
            }
        }

        public MainModule main => new MainModule(this);

        /// <summary>
        /// This starts false and only Play sets it, so nothing plays on its own here; by default
        /// Unity starts a system playing when it becomes active (playOnAwake).
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop()
        {
            bool was = isPlaying;
            isPlaying = false;
            if (!was)
                return;
            if (m_StopAction == ParticleSystemStopAction.Destroy)
                Destroy(gameObject);
            else if (m_StopAction == ParticleSystemStopAction.Disable)
                gameObject.SetActive(false);
        }
    }

    public class AnimatorControllerParameter
    {
        public string name { get; internal set; }
    }

    /// <summary>
    /// Keeps its parameters and the state last played. There is no controller asset: the parameters are the ones
    /// set so far (a host declares one by setting it).
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                var list = new List<AnimatorControllerParameter>();
                foreach (string key in m_Parameters.Keys)
                    list.Add(new AnimatorControllerParameter { name = key });
                return list.ToArray();
            }
        }

        public string CurrentState { get; private set; }

        public void SetBool(string name, bool value) => m_Parameters[name] = value;
        public bool GetBool(string name) => m_Parameters.TryGetValue(name, out object v) && v is bool b && b;
        public void SetFloat(string name, float value) => m_Parameters[name] = value;
        public void SetTrigger(string name) => m_Parameters[name] = true;
        public void Play(string stateName) => CurrentState = stateName;
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// This always reports success here; Unity returns false when there is no default clip to
        /// play.
        /// </summary>
        public bool Play()
        {
            isPlaying = true;
            return true;
        }
    }

    /// <summary>An orthographic camera over the screen: viewport (0..1) spans 2*orthographicSize in height.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera cam in FindObjectsOfType<Camera>())
                    if (cam.enabled && cam.CompareTag("MainCamera"))
                        return cam;
                return null;
            }
        }

        private float Aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            // Camera rotation is ignored here and position.z is simply added to the camera's z;
            // Unity applies the camera's full pose and takes z as the distance along the camera's
            // forward axis.
            return new Vector3(p.x + (position.x - 0.5f) * 2f * orthographicSize * Aspect,
                p.y + (position.y - 0.5f) * 2f * orthographicSize, p.z + position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) =>
            new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}
