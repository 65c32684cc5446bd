/*
 * Swaps each {Key} placeholder in a plain or localized text for its link's Keyboard or Gamepad
 * prompt, chosen by Input.InputDevice.
 */
using System;
using UnityEngine;
using UnityEngine.Localization;

namespace Core
{
    /// <summary>
    /// Prompt texts per device: each {Key} in a text becomes the prompt of the current device.
    /// </summary>
    [CreateAssetMenu(menuName = "Core/Input/Text Linker")]
    public class TextLinkerSo : ScriptableObject
    {
        [Serializable]
        public struct Link
        {
            public string Key;
            public string Keyboard;
            public string Gamepad;
        }

        [SerializeField] private Link[] _links;

        public string GetString(string text)
        {
            if (_links == null)
                return text;
            for (int i = 0; i < _links.Length; i++)
            {
                // Any device other than Gamepad, None included, gets the Keyboard prompt.
                string prompt = Input.InputDevice == InputType.Gamepad ? _links[i].Gamepad : _links[i].Keyboard;
                // With Key Jump and Keyboard Space, Press {Jump} becomes Press Space.
                text = text.Replace($"{{{_links[i].Key}}}", prompt);
            }
            return text;
        }

        public string GetString(LocalizedString text) => GetString(text.GetLocalizedString());
    }
}
