using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Core
{
    /// <summary>
    /// Helpers for uGUI buttons.
    /// </summary>
    public static class ButtonExtentions
    {
        /// <summary>
        /// Adds the action to the click; Unlink with the same method removes it again.
        /// </summary>
        public static void Link(this Button button, Action action) => button.onClick.AddListener(AsUnityAction(action));

        public static void Unlink(this Button button, Action action) => button.onClick.RemoveListener(AsUnityAction(action));

        public static void SetClickSFX(this Button button, string audioId) => button.onClick.AddListener(() => Audio.Sfx(audioId).Play());

        public static void SetHoverSFX(this Button button, string audioId) => button.AddEvent(EventTriggerType.PointerEnter, _ => Audio.Sfx(audioId).Play());

        /// <summary>
        /// Selects the button when the pointer enters it.
        /// </summary>
        public static void SelectOnHover(Button button) => button.AddEvent(EventTriggerType.PointerEnter, _ => Game.SelectObject(button.gameObject));

        /// <summary>
        /// Adds the callback for the event to the button's EventTrigger, added when it has none.
        /// </summary>
        public static void AddEvent(this Button button, EventTriggerType type, Action<BaseEventData> callback)
        {
            if (!button.TryGetComponent<EventTrigger>(out var trigger))
                trigger = button.gameObject.AddComponent<EventTrigger>();
            var entry = new EventTrigger.Entry { eventID = type };
            entry.callback.AddListener(x => callback(x));
            trigger.triggers.Add(entry);
        }

        /// <summary>
        /// Same target and method give an equal delegate, so a method group links and unlinks alike.
        /// </summary>
        private static UnityAction AsUnityAction(Action action) => (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), action.Target, action.Method);
    }
}
