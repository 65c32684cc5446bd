/*
 * Presses keyboard and gamepad controls and steps one frame after each change. It then checks
 * Core.Input's sampled button states, the action linked to Menu, the detected device family and
 * the control names put into prompt strings.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using Input = Core.Input;

namespace Game.Tests
{
    /// <summary>J07: the bound controls sampled each late update, the device family and its prompts.</summary>
    public class InputTests
    {
        [Fact]
        public void BoundControlsShowOnTheButtonsAndTheDeviceSwitches()
        {
            Host.Boot();
            var gamepad = InputSystem.AddDevice<Gamepad>();
            int menus = 0;
            Input.Menu.Link(() => menus++);
            Keyboard.current["escape"].Set(1);
            Player.Step(0.1f);

            // On the frame of the press, Menu is down and held, but its linked action has not run
            // yet.
            Assert.Equal((true, true, true, 0, Core.InputType.Keyboard), (Input.Menu.IsDown, Input.Menu.IsPressing, Input.AnyKey, menus, Input.InputDevice));
            Assert.Equal("Esc to pause", Input.GetString("{Menu} to pause"));

            Keyboard.current["escape"].Set(0);
            gamepad.buttonEast.Set(1);
            gamepad.leftStick.Set(Vector2.up);
            Player.Step(0.1f);
            // The values were sampled during the step, so removing the gamepad afterwards leaves
            // them as read.
            InputSystem.RemoveDevice(gamepad);

            // The linked action runs on the frame in which Escape is released. Gamepad input
            // switches the device family and the prompt names.
            Assert.Equal((true, true, 1, Vector2.up, Core.InputType.Gamepad), (Input.Menu.IsUp, Input.Back.IsDown, menus, Input.Movement.Value, Input.InputDevice));
            Assert.Equal("B to go back", Input.GetString("{Back} to go back"));
        }
    }
}
