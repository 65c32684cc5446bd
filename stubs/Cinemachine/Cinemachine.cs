// Stand-in for the Cinemachine package (Cinemachine): virtual cameras ranked by priority; the brain
// puts its camera at the live one (the highest priority among the active ones), blending from the
// previous one over m_DefaultBlendTime seconds; an impulse source records the impulses it makes.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        public int m_Priority = 10;

        public int Priority
        {
            get => m_Priority;
            set => m_Priority = value;
        }
    }

    /// <summary>
    /// Empty here, unlike Cinemachine's, which has lens, Follow and LookAt settings.
    /// </summary>
    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
    }

    public class CinemachineBlend
    {
        public CinemachineVirtualCameraBase CamA { get; }
        public CinemachineVirtualCameraBase CamB { get; }
        public float Duration { get; }
        public float TimeInBlend { get; set; }
        public float BlendWeight => Duration > 0 ? Mathf.Clamp01(TimeInBlend / Duration) : 1f;
        public bool IsComplete => TimeInBlend >= Duration;

        public CinemachineBlend(CinemachineVirtualCameraBase a, CinemachineVirtualCameraBase b, float duration)
        {
            CamA = a;
            CamB = b;
            Duration = duration;
        }
    }

    public class CinemachineBrain : MonoBehaviour
    {
        public float m_DefaultBlendTime = 2f;

        public CinemachineVirtualCameraBase ActiveVirtualCamera { get; private set; }
        public CinemachineBlend ActiveBlend { get; set; }
        public bool IsBlending => ActiveBlend != null;

        void LateUpdate()
        {
            CinemachineVirtualCameraBase live = null;
            foreach (var camera in FindObjectsOfType<CinemachineVirtualCameraBase>())
            {
                if (camera.enabled && (live == null || camera.Priority > live.Priority))
                    live = camera;
            }

            if (live != ActiveVirtualCamera)
            {
                ActiveBlend = ActiveVirtualCamera != null && live != null && m_DefaultBlendTime > 0
                    ? new CinemachineBlend(ActiveVirtualCamera, live, m_DefaultBlendTime)
                    : null;
                ActiveVirtualCamera = live;
            }
            else if (ActiveBlend != null)
            {
                ActiveBlend.TimeInBlend += Time.deltaTime;
            }

            if (ActiveBlend != null && (ActiveBlend.IsComplete || ActiveBlend.CamA == null || ActiveBlend.CamB == null))
                ActiveBlend = null;

            // Only the position is set, blended linearly; Cinemachine's brain also sets rotation
            // and lens, and by default eases a blend in and out.
            if (ActiveBlend != null)
                transform.position = Vector3.Lerp(ActiveBlend.CamA.transform.position, ActiveBlend.CamB.transform.position, ActiveBlend.BlendWeight);
            else if (live != null)
                transform.position = live.transform.position;
        }
    }

    public class CinemachineImpulseSource : MonoBehaviour
    {
        public Vector3 m_DefaultVelocity = new Vector3(0, -1, 0);

        /// <summary>
        /// Every impulse made, as its position and velocity, oldest first.
        /// </summary>
        public readonly List<(Vector3 position, Vector3 velocity)> GeneratedImpulses = new List<(Vector3 position, Vector3 velocity)>();

        public void GenerateImpulse() => GenerateImpulseAt(transform.position, m_DefaultVelocity);

        public void GenerateImpulseAt(Vector3 position, Vector3 velocity)
        {
            // The impulse is only recorded; in Cinemachine it reaches impulse listeners, which
            // shake their cameras.
            GeneratedImpulses.Add((position, velocity));
        }
    }
}
