/*
 * Wraps the Input System actions of a GameInput map in static button and axis objects that are
 * refreshed once per late-update tick. Other queries are forwarded to Unity's legacy Input class.
 * Init creates every wrapper, enables the actions and hooks LateUpdate onto Game.OnLateUpdate.
 * Each LateUpdate samples every action into its wrapper, then checks whether the player switched
 * between keyboard or mouse and gamepad, raising OnInputDeviceChange only when the type changes.
 * Callers can poll the wrappers' state or link callbacks to them, and Quitting removes the hooks.
 */
using System;
using System.Linq;
using Core.Main;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Localization;

namespace Core
{
    public static class Input
    {
        #region Static Events

        public static event Action<InputType> OnInputDeviceChange;

        #endregion

        #region Axis

        public static InputAxis MousePosition { get; private set; }
        public static InputAxis MouseDelta { get; private set; }
        public static InputAxis LeftStick { get; private set; }
        public static InputAxis RightStick { get; private set; }

        public static InputAxis Movement { get; private set; }

        #endregion

        #region Buttons

        public static InputButton Menu { get; private set; }
        public static InputButton ActionMenu { get; private set; }
        public static InputButton Interact { get; private set; }
        public static InputButton ButtonInteract { get; private set; }
        public static InputButton PassDialogue { get; private set; }

        public static InputButton Jump { get; private set; }

        public static InputButton MeleeAttack { get; private set; }
        public static InputButton RangeAttack { get; private set; }
        public static InputButton Aim { get; private set; }
        public static InputButton Run { get; private set; }

        public static InputButton Up { get; private set; }
        public static InputButton Down { get; private set; }
        public static InputButton Left { get; private set; }
        public static InputButton Right { get; private set; }

        public static InputButton Back { get; private set; }

        #endregion

        static GameInput _gameInput;
        static TextLinkerSo _textLinker;

        /// <summary>
        /// SubsystemRegistration is the earliest load stage, so the wrappers exist before any scene
        /// object's Awake can read them.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void Init()
        {
            // GetString depends on this asset, and Resources.Load returns null when no asset
            // exists at this path.
            _textLinker = Resources.Load<TextLinkerSo>("Input/TextLinker");

            Game.OnLateUpdate += LateUpdate;

            Application.wantsToQuit += Quitting;

            MousePosition = new InputAxis();
            MouseDelta = new InputAxis();
            LeftStick = new InputAxis();
            RightStick = new InputAxis();

            Movement = new InputAxis();

            Menu = new InputButton();
            ActionMenu = new InputButton();
            Interact = new InputButton();
            ButtonInteract = new InputButton();
            PassDialogue = new InputButton();

            Jump = new InputButton();

            MeleeAttack = new InputButton();
            RangeAttack = new InputButton();
            Aim = new InputButton();
            Run = new InputButton();

            Up = new InputButton();
            Down = new InputButton();
            Left = new InputButton();
            Right = new InputButton();

            Back = new InputButton();

            _gameInput = new GameInput();
            _gameInput.Enable();
        }

        /// <summary>
        /// Returning true lets the application quit. Assigning null drops every subscriber of the
        /// device event at once.
        /// </summary>
        static bool Quitting()
        {
            OnInputDeviceChange = null;
            Game.OnLateUpdate -= LateUpdate;
            return true;
        }

        /// <summary>
        /// Each wrapper is ticked exactly once per call, so their one-tick flags IsDown and IsUp
        /// last for a single call. The device check runs only after all of them have been sampled.
        /// </summary>
        static void LateUpdate()
        {
            var map = _gameInput.Map;

            MousePosition.Tick(map.MousePosition.ReadValue<Vector2>());
            MouseDelta.Tick(map.MouseDelta.ReadValue<Vector2>());
            LeftStick.Tick(map.LeftStick.ReadValue<Vector2>());
            RightStick.Tick(map.RightStick.ReadValue<Vector2>());

            Movement.Tick(map.Movement.ReadValue<Vector2>());

            Menu.Tick(map.Menu.IsPressed());
            ActionMenu.Tick(map.ActionMenu.IsPressed());
            Interact.Tick(map.Interact.IsPressed());
            ButtonInteract.Tick(map.ButtonInteract.IsPressed());
            PassDialogue.Tick(map.PassDialogue.IsPressed());

            Jump.Tick(map.Jump.IsPressed());

            MeleeAttack.Tick(map.MeleeAttack.IsPressed());
            RangeAttack.Tick(map.RangeAttack.IsPressed());
            Aim.Tick(map.Aim.IsPressed());
            Run.Tick(map.Run.IsPressed());

            Up.Tick(map.Up.IsPressed());
            Down.Tick(map.Down.IsPressed());
            Left.Tick(map.Left.IsPressed());
            Right.Tick(map.Right.IsPressed());

            Back.Tick(map.Back.IsPressed());

            UpdateInputType();
        }

        static void UpdateInputType()
        {
            // Keyboard or mouse activity wins over a gamepad in the same tick. With no activity
            // the current type is kept, so the value changes only on new input. Until the first
            // change, InputDevice holds the enum's default value.
            var updatedType = InputDevice;
            if (PressedKeyboard() || MovedMouse())
            {
                updatedType = InputType.Keyboard;
            }
            else if (PressedGamepad())
            {
                updatedType = InputType.Gamepad;
            }

            if (updatedType == InputDevice)
            {
                return;
            }

            InputDevice = updatedType;
            OnInputDeviceChange?.Invoke(updatedType);
        }

        /// <summary>
        /// Each device check returns false when that device is absent, so a current device is never
        /// read while it is null.
        /// </summary>
        static bool PressedKeyboard()
        {
            if (!HasKeyboard)
            {
                return false;
            }

            return Keyboard.current.anyKey.IsPressed();
        }

        static bool MovedMouse()
        {
            if (!HasMouse)
            {
                return false;
            }

            // Mouse motion counts only when its delta magnitude exceeds 0.3. Smaller motion, with
            // no button held, leaves the device type unchanged.
            if (Mouse.current.delta.ReadValue().magnitude > 0.3f)
            {
                return true;
            }

            return Mouse.current.IsPressed();
        }

        static bool PressedGamepad()
        {
            if (!HasGamepad)
            {
                return false;
            }

            // Any pressed control on the current gamepad counts, including a stick or trigger
            // pushed past the Input System's press threshold.
            return Gamepad.current.allControls.Any(x => x.IsPressed());
        }

        #region Static Methods

        /// <summary>
        /// The linked callbacks fire when each direction button is released, not when it is
        /// pressed. UnlinkNavs must receive the same delegate instances to remove them.
        /// </summary>
        public static void LinkNavs(Action OnUp, Action OnDown, Action OnLeft, Action OnRight)
        {
            Input.Up.Link(OnUp);
            Input.Down.Link(OnDown);
            Input.Left.Link(OnLeft);
            Input.Right.Link(OnRight);
        }

        public static void UnlinkNavs(Action OnUp, Action OnDown, Action OnLeft, Action OnRight)
        {
            Input.Up.Unlink(OnUp);
            Input.Down.Unlink(OnDown);
            Input.Left.Unlink(OnLeft);
            Input.Right.Unlink(OnRight);
        }

        /// <summary>
        /// These pass-throughs use the legacy UnityEngine.Input class rather than the GameInput
        /// actions. They work only when the legacy Input Manager is enabled in the project's active
        /// input handling.
        /// </summary>
        public static bool GetKey(KeyCode keyCode)
        {
            return UnityEngine.Input.GetKey(keyCode);
        }

        public static bool GetKeyDown(KeyCode keyCode)
        {
            return UnityEngine.Input.GetKeyDown(keyCode);
        }

        public static bool GetKeyUp(KeyCode keyCode)
        {
            return UnityEngine.Input.GetKeyUp(keyCode);
        }

        public static bool GetMouse(int mouseBtn)
        {
            return UnityEngine.Input.GetMouseButton(mouseBtn);
        }

        public static bool GetMouseDown(int mouseBtn)
        {
            return UnityEngine.Input.GetMouseButtonDown(mouseBtn);
        }

        public static bool GetMouseUp(int mouseBtn)
        {
            return UnityEngine.Input.GetMouseButtonUp(mouseBtn);
        }

        public static Touch[] Touches
        {
            get
            {
                return UnityEngine.Input.touches;
            }
        }

        public static int TouchCount
        {
            get
            {
                return UnityEngine.Input.touchCount;
            }
        }

        public static Touch GetTouch(int index)
        {
            return UnityEngine.Input.GetTouch(index);
        }

        public static DeviceOrientation Orientation
        {
            get
            {
                return UnityEngine.Input.deviceOrientation;
            }
        }

        /// <summary>
        /// Written only by UpdateInputType, so it changes once per tick at most.
        /// </summary>
        public static InputType InputDevice { get; private set; }

        public static bool HasMouse
        {
            get
            {
                return Mouse.current != null;
            }
        }

        public static bool HasKeyboard
        {
            get
            {
                return Keyboard.current != null;
            }
        }

        public static bool HasGamepad
        {
            get
            {
                return Gamepad.current != null;
            }
        }

        public static bool AnyKey
        {
            get
            {
                return UnityEngine.Input.anyKey;
            }
        }

        public static bool AnyKeyDown
        {
            get
            {
                return UnityEngine.Input.anyKeyDown;
            }
        }

        public static bool TouchSupport
        {
            get
            {
                return UnityEngine.Input.touchSupported;
            }
        }

        public static bool TouchPressureSupport
        {
            get
            {
                return UnityEngine.Input.touchPressureSupported;
            }
        }

        public static bool BackButtonLeavesApp
        {
            get
            {
                return UnityEngine.Input.backButtonLeavesApp;
            }
            set
            {
                UnityEngine.Input.backButtonLeavesApp = value;
            }
        }

        public static Compass DeviceCompass
        {
            get
            {
                return UnityEngine.Input.compass;
            }
        }

        public static Gyroscope DeviceGyroscope
        {
            get
            {
                return UnityEngine.Input.gyro;
            }
        }

        public static float GetAxis(string axisName)
        {
            return UnityEngine.Input.GetAxis(axisName);
        }

        public static float GetAxisRaw(string axisName)
        {
            return UnityEngine.Input.GetAxisRaw(axisName);
        }
        /// <summary>
        /// The setter changes a global legacy-input setting that affects every script.
        /// </summary>
        public static bool SimulateMouseWithTouches
        {
            get
            {
                return UnityEngine.Input.simulateMouseWithTouches;
            }
            set
            {
                UnityEngine.Input.simulateMouseWithTouches = value;
            }
        }

        public static string GetString(string text)
        {
            return _textLinker.GetString(text);
        }

        public static string GetString(LocalizedString text)
        {
            return _textLinker.GetString(text);
        }

        #endregion

        #region Types

        /// <summary>
        /// Edge-detecting wrapper for one action. Given the Tick values false, true, true, false:
        /// the second call sets IsDown, the third clears it, and the fourth sets IsUp and invokes
        /// the linked callbacks.
        /// </summary>
        public class InputButton
        {
            event Action _onPress;
            public bool IsUp { get; private set; }
            public bool IsDown { get; private set; }
            public bool IsPressing { get; private set; }

            public void Clear()
            {
                // Replaces the whole invocation list with an empty handler, dropping every linked
                // callback.
                _onPress = () => { };
            }

            public void Link(Action method)
            {
                _onPress += method;
            }

            public void Unlink(Action method)
            {
                _onPress -= method;
            }

            public void Tick(bool value)
            {
                // An unchanged state ends both one-tick flags, so IsDown and IsUp are true only on
                // the call where the state flips.
                if (value == IsPressing)
                {
                    IsUp = false;
                    IsDown = false;
                    return;
                }

                IsPressing = value;
                if (value == true)
                {
                    IsDown = true;
                    IsUp = false;
                }
                else
                {
                    IsDown = false;
                    IsUp = true;
                    _onPress?.Invoke();
                }
            }

            public override string ToString()
            {
                return $"Button: (IsPressed):{IsPressing} (IsDown):{IsDown} (IsUp):{IsUp}";
            }
        }

        /// <summary>
        /// Stores the latest sample and notifies linked callbacks on every Tick, even when the
        /// value is unchanged, so a resting stick still reports Vector2.zero on each call.
        /// </summary>
        public class InputAxis
        {
            event Action<Vector2> _elapsed;
            public Vector2 Value { get; private set; }

            public void Tick(Vector2 value)
            {
                this.Value = value;
                _elapsed?.Invoke(value);
            }

            public void Clear()
            {
                this.Value = Vector2.zero;
                // Unlike InputButton.Clear, this also resets Value to zero as it drops the linked
                // callbacks.
                _elapsed = (a) => { };
            }

            public void Link(Action<Vector2> method)
            {
                _elapsed += method;
            }

            public void Unlink(Action<Vector2> method)
            {
                _elapsed -= method;
            }

            public override string ToString()
            {
                return $"Axis: {this.Value}";
            }
        }
        #endregion
    }
}
