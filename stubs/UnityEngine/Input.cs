// Stand-in for the Unity engine (UnityEngine): the legacy Input manager. Keys, mouse buttons, anyKey and
// anyKeyDown read the Input System's devices: a KeyCode names its keyboard key, mouse buttons 0, 1 and 2
// are the mouse's left, right and middle buttons, the Down and Up forms a press or a release in this
// frame. Axes read 0 (the game ships no axis settings), no touches; the settings keep what is set.
using System;
using System.Linq;
using UnityEngine.InputSystem.Controls;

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

        public static bool GetKey(KeyCode key) => Key(key)?.isPressed == true;
        public static bool GetKeyDown(KeyCode key) => Key(key)?.wasPressedThisFrame == true;
        public static bool GetKeyUp(KeyCode key) => Key(key)?.wasReleasedThisFrame == true;
        public static bool GetMouseButton(int button) => MouseButton(button)?.isPressed == true;
        public static bool GetMouseButtonDown(int button) => MouseButton(button)?.wasPressedThisFrame == true;
        public static bool GetMouseButtonUp(int button) => MouseButton(button)?.wasReleasedThisFrame == true;
        public static float GetAxis(string axisName) => 0f;
        public static float GetAxisRaw(string axisName) => 0f;

        public static bool anyKey => InputSystem.Keyboard.current?.IsPressed() == true
            || InputSystem.Mouse.current?.IsPressed() == true || InputSystem.Gamepad.current?.IsPressed() == true;
        public static bool anyKeyDown => WasPressed(InputSystem.Keyboard.current) || WasPressed(InputSystem.Mouse.current)
            || WasPressed(InputSystem.Gamepad.current);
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

        static ButtonControl Key(KeyCode key) => InputSystem.Keyboard.current?[key.ToString()];

        static ButtonControl MouseButton(int button) =>
            (ButtonControl)InputSystem.Mouse.current?.TryGetChildControl(new[] { "leftButton", "rightButton", "middleButton" }[button]);

        static bool WasPressed(InputSystem.InputDevice device) =>
            device != null && device.allControls.Any(control => control is ButtonControl button && button.wasPressedThisFrame);
    }
}
