// Stand-in for the Input System package (UnityEngine.InputSystem): controls of a device. A control
// keeps the state that the host or a test gives it with Set (a button: 1 pressed, 0 released); a
// button set between frames counts as pressed or released in the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        internal readonly List<InputControl> m_Children = new List<InputControl>();

        public string name { get; internal set; }
        public InputControl parent { get; internal set; }
        public InputDevice device { get; internal set; }
        public string path => parent == null ? "/" + name : parent.path + "/" + name;
        public IReadOnlyList<InputControl> children => m_Children;

        public virtual InputControl TryGetChildControl(string path)
        {
            var slash = path.IndexOf('/');
            var head = slash < 0 ? path : path.Substring(0, slash);
            foreach (var child in m_Children)
            {
                if (string.Equals(child.name, head, StringComparison.OrdinalIgnoreCase))
                    return slash < 0 ? child : child.TryGetChildControl(path.Substring(slash + 1));
            }
            return null;
        }

        internal T Add<T>(string childName, T child) where T : InputControl
        {
            child.name = childName;
            child.parent = this;
            child.SetDevice(device);
            m_Children.Add(child);
            return child;
        }

        internal void SetDevice(InputDevice owner)
        {
            device = owner;
            foreach (var child in m_Children)
                child.SetDevice(owner);
        }

        /// <summary>
        /// How far the control is actuated, from 0 up; a button is pressed from 0.5 on.
        /// </summary>
        public abstract float EvaluateMagnitude();

        public virtual bool IsPressed(float buttonPressPoint = 0)
        {
            return EvaluateMagnitude() >= (buttonPressPoint > 0 ? buttonPressPoint : 0.5f);
        }
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        protected TValue m_Value;
        internal int m_ChangedFrame = -1;

        public virtual TValue ReadValue() => m_Value;

        /// <summary>
        /// Gives the control a new state, as the device would when the player acts.
        /// </summary>
        public void Set(TValue value)
        {
            bool wasPressed = IsPressed();
            m_Value = value;
            if (IsPressed() != wasPressed)
                m_ChangedFrame = Time.frameCount + 1;
        }
    }

    namespace Controls
    {
        public class AxisControl : InputControl<float>
        {
            public override float EvaluateMagnitude() => Mathf.Abs(ReadValue());
        }

        public class ButtonControl : AxisControl
        {
            public bool isPressed => IsPressed();
            public bool wasPressedThisFrame => isPressed && m_ChangedFrame == Time.frameCount;
            public bool wasReleasedThisFrame => !isPressed && m_ChangedFrame == Time.frameCount;
        }

        public class KeyControl : ButtonControl
        {
        }

        /// <summary>
        /// Pressed while any key of its keyboard is pressed.
        /// </summary>
        public class AnyKeyControl : ButtonControl
        {
            public override float ReadValue()
            {
                foreach (var key in device.m_Children)
                {
                    if (key != this && key is KeyControl && key.IsPressed())
                        return 1;
                }
                return 0;
            }
        }

        public class Vector2Control : InputControl<Vector2>
        {
            public override float EvaluateMagnitude() => ReadValue().magnitude;
        }

        public class StickControl : Vector2Control
        {
        }

        /// <summary>
        /// Reads as a vector made of its up, down, left and right buttons.
        /// </summary>
        public class DpadControl : Vector2Control
        {
            public ButtonControl up { get; }
            public ButtonControl down { get; }
            public ButtonControl left { get; }
            public ButtonControl right { get; }

            public DpadControl()
            {
                up = Add("up", new ButtonControl());
                down = Add("down", new ButtonControl());
                left = Add("left", new ButtonControl());
                right = Add("right", new ButtonControl());
            }

            public override Vector2 ReadValue()
            {
                return new Vector2(right.ReadValue() - left.ReadValue(), up.ReadValue() - down.ReadValue());
            }
        }
    }
}
