/*
 * Builds the game's input actions in code and exposes them by name. The constructor creates each
 * action through Add, which attaches its control paths and records the action in a shared list.
 * Enable later walks that list to switch every action on. Callers construct a GameInput, call
 * Enable, then read actions through Map, whose properties return this instance's own action
 * objects. Several controls are bound to more than one action, so one press can trigger them
 * together.
 */
using System.Collections.Generic;
using UnityEngine.InputSystem;

/// <summary>
/// The C# class of the game's input actions: the action map "Map", each action bound to the keys,
/// mouse and gamepad controls its name implies.
/// </summary>
public class GameInput
{
    /// <summary>
    /// Every action that Add creates, in creation order; Enable relies on this list to reach all of
    /// them.
    /// </summary>
    private readonly List<InputAction> m_Actions = new List<InputAction>();

    private readonly InputAction m_Map_MousePosition, m_Map_MouseDelta, m_Map_LeftStick, m_Map_RightStick, m_Map_Movement,
        m_Map_Menu, m_Map_ActionMenu, m_Map_Interact, m_Map_ButtonInteract, m_Map_PassDialogue, m_Map_Jump,
        m_Map_MeleeAttack, m_Map_RangeAttack, m_Map_Aim, m_Map_Run, m_Map_Up, m_Map_Down, m_Map_Left, m_Map_Right, m_Map_Back;

    /// <summary>
    /// Each field is assigned once here and is read only through MapActions.
    /// </summary>
    public GameInput()
    {
        m_Map_MousePosition = Add("MousePosition", InputActionType.Value, "<Mouse>/position");
        m_Map_MouseDelta = Add("MouseDelta", InputActionType.Value, "<Mouse>/delta");
        m_Map_LeftStick = Add("LeftStick", InputActionType.Value, "<Gamepad>/leftStick");
        m_Map_RightStick = Add("RightStick", InputActionType.Value, "<Gamepad>/rightStick");
        // Movement reads either the left stick or the d-pad, and both give a Vector2.
        m_Map_Movement = Add("Movement", InputActionType.Value, "<Gamepad>/leftStick", "<Gamepad>/dpad");

        m_Map_Menu = Add("Menu", InputActionType.Button, "<Keyboard>/escape", "<Gamepad>/start");
        m_Map_ActionMenu = Add("ActionMenu", InputActionType.Button, "<Keyboard>/tab", "<Gamepad>/select");
        // The gamepad south button also drives ButtonInteract, PassDialogue and Jump, and the left
        // mouse button also drives PassDialogue and MeleeAttack, so one press fires every action
        // bound to it.
        m_Map_Interact = Add("Interact", InputActionType.Button, "<Mouse>/leftButton", "<Gamepad>/buttonSouth");
        m_Map_ButtonInteract = Add("ButtonInteract", InputActionType.Button, "<Keyboard>/e", "<Gamepad>/buttonSouth");
        m_Map_PassDialogue = Add("PassDialogue", InputActionType.Button, "<Keyboard>/space", "<Keyboard>/enter", "<Mouse>/leftButton", "<Gamepad>/buttonSouth");

        m_Map_Jump = Add("Jump", InputActionType.Button, "<Keyboard>/space", "<Gamepad>/buttonSouth");

        m_Map_MeleeAttack = Add("MeleeAttack", InputActionType.Button, "<Mouse>/leftButton", "<Gamepad>/buttonWest");
        m_Map_RangeAttack = Add("RangeAttack", InputActionType.Button, "<Mouse>/rightButton", "<Gamepad>/rightTrigger");
        m_Map_Aim = Add("Aim", InputActionType.Button, "<Mouse>/middleButton", "<Gamepad>/leftTrigger");
        m_Map_Run = Add("Run", InputActionType.Button, "<Keyboard>/leftShift", "<Gamepad>/leftStickPress");

        // Each direction is a button with arrow, WASD and d-pad bindings, kept apart from the
        // Movement value action.
        m_Map_Up = Add("Up", InputActionType.Button, "<Keyboard>/upArrow", "<Keyboard>/w", "<Gamepad>/dpad/up");
        m_Map_Down = Add("Down", InputActionType.Button, "<Keyboard>/downArrow", "<Keyboard>/s", "<Gamepad>/dpad/down");
        m_Map_Left = Add("Left", InputActionType.Button, "<Keyboard>/leftArrow", "<Keyboard>/a", "<Gamepad>/dpad/left");
        m_Map_Right = Add("Right", InputActionType.Button, "<Keyboard>/rightArrow", "<Keyboard>/d", "<Gamepad>/dpad/right");

        m_Map_Back = Add("Back", InputActionType.Button, "<Keyboard>/backspace", "<Gamepad>/buttonEast");
    }

    /// <summary>
    /// Creates a standalone action, adds one binding per path in the order given, and records the
    /// action in m_Actions; with no paths the action has no bindings and never triggers.
    /// </summary>
    private InputAction Add(string name, InputActionType type, params string[] bindings)
    {
        var action = new InputAction(name, type);
        foreach (var binding in bindings)
            action.AddBinding(binding);
        m_Actions.Add(action);
        return action;
    }

    /// <summary>
    /// Actions start disabled, so none reports input until this runs; calling it again leaves them
    /// enabled.
    /// </summary>
    public void Enable()
    {
        foreach (var action in m_Actions)
            action.Enable();
    }

    /// <summary>
    /// Returns a new MapActions on each read; it holds only a reference back to this instance, so
    /// every copy shares the same actions.
    /// </summary>
    public MapActions Map => new MapActions(this);

    /// <summary>
    /// A struct wrapper, so reading Map does not allocate on the heap.
    /// </summary>
    public struct MapActions
    {
        private readonly GameInput m_Wrapper;

        public MapActions(GameInput wrapper)
        {
            m_Wrapper = wrapper;
        }

        public InputAction MousePosition => m_Wrapper.m_Map_MousePosition;
        public InputAction MouseDelta => m_Wrapper.m_Map_MouseDelta;
        public InputAction LeftStick => m_Wrapper.m_Map_LeftStick;
        public InputAction RightStick => m_Wrapper.m_Map_RightStick;
        public InputAction Movement => m_Wrapper.m_Map_Movement;
        public InputAction Menu => m_Wrapper.m_Map_Menu;
        public InputAction ActionMenu => m_Wrapper.m_Map_ActionMenu;
        public InputAction Interact => m_Wrapper.m_Map_Interact;
        public InputAction ButtonInteract => m_Wrapper.m_Map_ButtonInteract;
        public InputAction PassDialogue => m_Wrapper.m_Map_PassDialogue;
        public InputAction Jump => m_Wrapper.m_Map_Jump;
        public InputAction MeleeAttack => m_Wrapper.m_Map_MeleeAttack;
        public InputAction RangeAttack => m_Wrapper.m_Map_RangeAttack;
        public InputAction Aim => m_Wrapper.m_Map_Aim;
        public InputAction Run => m_Wrapper.m_Map_Run;
        public InputAction Up => m_Wrapper.m_Map_Up;
        public InputAction Down => m_Wrapper.m_Map_Down;
        public InputAction Left => m_Wrapper.m_Map_Left;
        public InputAction Right => m_Wrapper.m_Map_Right;
        public InputAction Back => m_Wrapper.m_Map_Back;
    }
}
