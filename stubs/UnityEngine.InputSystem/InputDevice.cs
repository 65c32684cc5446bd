// Stand-in for the Input System package (UnityEngine.InputSystem): the keyboard, mouse and gamepad.
// A keyboard and a mouse are there from the start; a gamepad only once InputSystem.AddDevice adds
// one. A test presses a key with Keyboard.current["escape"].Set(1) and moves the mouse with
// Mouse.current.position.Set(...).
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public abstract class InputDevice : InputControl
    {
        protected InputDevice()
        {
            device = this;
            name = GetType().Name;
        }

        public IReadOnlyList<InputControl> allControls
        {
            get
            {
                var all = new List<InputControl>();
                Collect(this, all);
                return all;
            }
        }

        static void Collect(InputControl control, List<InputControl> all)
        {
            foreach (var child in control.children)
            {
                all.Add(child);
                Collect(child, all);
            }
        }

        public override float EvaluateMagnitude() => 0;

        /// <summary>
        /// A device counts as pressed while any of its buttons is.
        /// </summary>
        public override bool IsPressed(float buttonPressPoint = 0)
        {
            foreach (var control in allControls)
            {
                if (control is ButtonControl && control.IsPressed(buttonPressPoint))
                    return true;
            }
            return false;
        }

        public virtual void MakeCurrent()
        {
        }
    }

    public class Keyboard : InputDevice
    {
        static Keyboard s_Current = new Keyboard();
        public static Keyboard current => s_Current;

        public AnyKeyControl anyKey { get; }

        public Keyboard()
        {
            anyKey = Add("anyKey", new AnyKeyControl());
        }

        /// <summary>
        /// The key of that control name ("escape", "space", "w", "upArrow"...), made on first use.
        /// </summary>
        public ButtonControl this[string key] => (ButtonControl)TryGetChildControl(key);

        public override InputControl TryGetChildControl(string path)
        {
            // A name that no control has gets a new KeyControl added under the keyboard, so any
            // single name reads as a released key and later lookups find that same key. Unity's
            // keyboard has a fixed set of keys and gives null for an unknown one.
            return base.TryGetChildControl(path) ?? (path.Contains("/") ? null : Add(path, new KeyControl()));
        }

        public override void MakeCurrent() => s_Current = this;

        internal static void Removed(InputDevice device)
        {
            if (s_Current == device) s_Current = null;
        }
    }

    public class Pointer : InputDevice
    {
        public Vector2Control position { get; }
        public Vector2Control delta { get; }

        public Pointer()
        {
            position = Add("position", new Vector2Control());
            delta = Add("delta", new Vector2Control());
        }
    }

    public class Mouse : Pointer
    {
        static Mouse s_Current = new Mouse();
        public static Mouse current => s_Current;

        public ButtonControl leftButton { get; }

        public Mouse()
        {
            leftButton = Add("leftButton", new ButtonControl());
            Add("rightButton", new ButtonControl());
            Add("middleButton", new ButtonControl());
        }

        public override void MakeCurrent() => s_Current = this;

        internal static void Removed(InputDevice device)
        {
            if (s_Current == device) s_Current = null;
        }
    }

    public class Gamepad : InputDevice
    {
        public static Gamepad current { get; private set; }

        public StickControl leftStick { get; }
        public ButtonControl buttonEast { get; }

        /// <summary>
        /// The controls that GameInput's bindings name.
        /// </summary>
        public Gamepad()
        {
            // Only these controls exist, and the sticks have no x, y, up, down, left or right
            // children. Unity's gamepad also has buttonNorth, the shoulder buttons and
            // rightStickPress, so a path naming one of those finds nothing here.
            leftStick = Add("leftStick", new StickControl());
            Add("rightStick", new StickControl());
            Add("dpad", new DpadControl());
            Add("buttonSouth", new ButtonControl());
            buttonEast = Add("buttonEast", new ButtonControl());
            Add("buttonWest", new ButtonControl());
            Add("leftTrigger", new ButtonControl());
            Add("rightTrigger", new ButtonControl());
            Add("leftStickPress", new ButtonControl());
            Add("start", new ButtonControl());
            Add("select", new ButtonControl());
        }

        public override void MakeCurrent() => current = this;

        internal static void Removed(InputDevice device)
        {
            if (current == device) current = null;
        }
    }

    /// <summary>
    /// Connects and disconnects devices; an added device becomes its kind's current one.
    /// </summary>
    public static class InputSystem
    {
        public static TDevice AddDevice<TDevice>() where TDevice : InputDevice, new()
        {
            var device = new TDevice();
            device.MakeCurrent();
            return device;
        }

        public static void RemoveDevice(InputDevice device)
        {
            Keyboard.Removed(device);
            Mouse.Removed(device);
            Gamepad.Removed(device);
        }
    }
}
