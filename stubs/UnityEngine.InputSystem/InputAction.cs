// Stand-in for the Input System package (UnityEngine.InputSystem): an action read from the controls
// its binding paths name ("<Keyboard>/escape", "<Mouse>/position", "<Gamepad>/dpad/up"), resolved
// on the current devices at each read.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value,
        Button,
    }

    public class InputAction
    {
        readonly List<string> m_Bindings = new List<string>();

        public string name { get; }
        public InputActionType type { get; }
        public bool enabled { get; private set; }

        public InputAction(string name, InputActionType type)
        {
            this.name = name;
            this.type = type;
        }

        /// <summary>
        /// Returns the action itself; the Input System's AddBinding returns a binding syntax used
        /// to add more settings to the binding.
        /// </summary>
        public InputAction AddBinding(string path)
        {
            m_Bindings.Add(path);
            return this;
        }

        public void Enable() => enabled = true;

        /// <summary>
        /// The controls that the bindings name on the devices now connected.
        /// </summary>
        public IReadOnlyList<InputControl> controls
        {
            get
            {
                var found = new List<InputControl>();
                foreach (var binding in m_Bindings)
                {
                    var control = Resolve(binding);
                    if (control != null)
                        found.Add(control);
                }
                return found;
            }
        }

        static InputControl Resolve(string path)
        {
            var close = path.IndexOf('>');
            if (!path.StartsWith("<") || close < 0 || close + 2 > path.Length)
                return null;

            // Only the current keyboard, mouse and gamepad are looked at; the Input System binds a
            // layout to every matching device, so a second gamepad or a touch pointer would count
            // there too.
            InputDevice device = path.Substring(1, close - 1) switch
            {
                "Keyboard" => Keyboard.current,
                "Mouse" or "Pointer" => Mouse.current,
                "Gamepad" => Gamepad.current,
                _ => null,
            };
            return device?.TryGetChildControl(path.Substring(close + 2));
        }

        /// <summary>
        /// The value of the most actuated bound control; the default while disabled or unbound.
        /// </summary>
        public TValue ReadValue<TValue>() where TValue : struct
        {
            if (!enabled)
                return default;

            InputControl best = null;
            foreach (var control in controls)
            {
                if (best == null || control.EvaluateMagnitude() > best.EvaluateMagnitude())
                    best = control;
            }

            if (best == null)
                return default;
            if (best is InputControl<TValue> typed)
                return typed.ReadValue();
            throw new InvalidOperationException($"Cannot read value of type '{typeof(TValue).Name}' from control '{best.path}' bound to action '{name}'");
        }

        public bool IsPressed()
        {
            if (!enabled)
                return false;

            foreach (var control in controls)
            {
                if (control.IsPressed())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Empty here; the Input System's context carries the phase, control and value of a
        /// callback.
        /// </summary>
        public struct CallbackContext
        {
        }
    }
}
