/*
 * Switches the active virtual camera through CameraController, either to the serialized GameCams
 * value on Call or to a camera reference passed in.
 */
using Core.Cameras;
using UnityEngine;
using Cinemachine;

namespace Core.Callers
{
    public class CameraCaller : Caller
    {
        [Space]
        [SerializeField] private GameCams _target;

        public override void Call()
        {
            CameraController.Set(_target);
        }

        public void SetCamera() => Call();
        public void SetCamera(CinemachineVirtualCameraBase target)
        {
            CameraController.Set(target);
        }
    }
}
