// Stand-in for the Unity engine (UnityEngine): the legacy Input manager. anyKey reads the buttons of the
// Input System's devices; otherwise no device is attached here: keys and buttons read as up, axes as 0,
// no touches; the settings keep what is set.
using System;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Space = 32,
    }

    public enum DeviceOrientation
    {
        Unknown = 0,
    }

    public struct Touch
    {
    }

    public class Compass
    {
    }

    public class Gyroscope
    {
    }

    public static class Input
    {
        private static readonly Compass s_Compass = new Compass();
        private static readonly Gyroscope s_Gyro = new Gyroscope();

        public static bool GetKey(KeyCode key) => false;
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetKeyUp(KeyCode key) => false;
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
        public static float GetAxis(string axisName) => 0f;
        public static float GetAxisRaw(string axisName) => 0f;

        public static bool anyKey => InputSystem.Keyboard.current?.IsPressed() == true
            || InputSystem.Mouse.current?.IsPressed() == true || InputSystem.Gamepad.current?.IsPressed() == true;
        public static bool anyKeyDown => false;
        public static Touch[] touches => new Touch[0];
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new ArgumentOutOfRangeException(nameof(index), "Index out of bounds.");
        public static DeviceOrientation deviceOrientation => DeviceOrientation.Unknown;
        public static bool touchSupported => false;
        public static bool touchPressureSupported => false;
        public static bool backButtonLeavesApp { get; set; }
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static Compass compass => s_Compass;
        public static Gyroscope gyro => s_Gyro;
    }
}
