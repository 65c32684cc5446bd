/*
 * Static Cinemachine camera switcher. Start collects the scene's virtual cameras, deactivates them
 * at priority zero and activates the initial one. Set deactivates the current camera and activates
 * the target at priority one; the target is found by reference, by predicate or by the name Cine_
 * plus a GameCams value. SetInstant also flags the next brain blend to be cut short. Impulse uses
 * the instance stored in Awake, so Set and Impulse need a controller that has already run Awake
 * and Start.
 */
using UnityEngine;
using Cinemachine;
using System;

namespace Core.Cameras
{
    public class CameraController : MonoBehaviour
    {
        public static CinemachineVirtualCameraBase Current { get; private set; }
        public const float IMPULSE_DELAY = .1f;
        private static float m_LastImpulse;
        private static bool _finishInstant = false;
        private static CameraController Instance;
        private static CinemachineBrain _brain;

        private static CinemachineVirtualCamera[] cameras;

        [SerializeField] private CinemachineVirtualCameraBase _initial;
        [SerializeField] private CinemachineImpulseSource _impSource;

        /// <summary>
        /// Clears the static current camera and last impulse time at play start, so nothing from
        /// an earlier play session is kept.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void Init()
        {
            Current = null;
            m_LastImpulse = 0;
        }

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            cameras = GetCameras();
            _brain = FindObjectOfType<CinemachineBrain>();
            if (_initial != null) SetInstant(_initial);
        }

        private void Update()
        {
            // While an instant switch is pending, the first frame in which the brain reports a
            // blend clears that blend so the cut lands at once; the flag is then reset so later
            // blends run normally.
            if (!_finishInstant) return;
            if (!_brain.IsBlending) return;
            _finishInstant = false;
            _brain.ActiveBlend = null;
        }

        private CinemachineVirtualCamera[] GetCameras()
        {
            var cameras = FindObjectsOfType<CinemachineVirtualCamera>();
            for (int i = 0; i < cameras.Length; i++)
            {
                cameras[i].Priority = 0;
                cameras[i].gameObject.SetActive(false);
            }

            return cameras;
        }

        public static void Set(GameCams cam)
        {
            var camName = $"Cine_{cam}";
            // Skips the switch when the current camera already has that name; SetInstant has no
            // such check.
            if (Current != null && Current.gameObject.name == camName) return;
            Set(x => x.gameObject.name == camName);
            _finishInstant = false;
        }

        public static void SetInstant(GameCams cam)
        {
            var camName = $"Cine_{cam}";
            Set(x => x.gameObject.name == camName);
            _finishInstant = true;
        }

        public static void SetInstant(string camName)
        {
            Set(x => x.gameObject.name == camName);
            _finishInstant = true;
        }

        public static void Set(CinemachineVirtualCameraBase camera)
        {
            if (Current != null)
            {
                Current.Priority = 0;
                Current.gameObject.SetActive(false);
                _finishInstant = false;
            }

            Current = camera;
            Current.Priority = 1;
            Current.gameObject.SetActive(true);
            _finishInstant = false;
        }

        public static void SetInstant(CinemachineVirtualCameraBase camera)
        {
            Set(camera);
            _finishInstant = true;
        }

        public static void Set(Predicate<CinemachineVirtualCameraBase> predicate)
        {
            // Searches only the cameras gathered at Start and activates the first match; with no
            // match nothing changes.
            for (int i = 0; i < cameras.Length; i++)
            {
                if (predicate(cameras[i]))
                {
                    Set(cameras[i]);
                    return;
                }
            }
        }

        public static void Set(string camName)
        {
            Set(x => x.gameObject.name == camName);
        }

        public static void Impulse()
        {
            // A negative last-impulse time blocks the impulse; otherwise impulses closer together
            // than IMPULSE_DELAY are dropped: with the last at 2.00 s, a call at 2.05 s is ignored
            // and one at 2.15 s fires.
            if (m_LastImpulse < 0) return;
            if (Time.time < m_LastImpulse + IMPULSE_DELAY) return;
            m_LastImpulse = Time.time;
            Instance._impSource.GenerateImpulse();
        }

        /// <summary>
        /// The positioned overloads bypass the throttle and leave the last-impulse time unchanged.
        /// </summary>
        public static void Impulse(Vector2 position)
        {
            Instance._impSource.GenerateImpulseAt(position, Instance._impSource.m_DefaultVelocity);
        }

        public static void Impulse(Vector2 position, Vector2 velocity)
        {
            Instance._impSource.GenerateImpulseAt(position, velocity);
        }
    }
}
