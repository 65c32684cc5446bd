using System;
using UnityEngine.UIElements;

namespace Core.UIElements
{
    /// <summary>
    /// Button that tells when the pointer or the focus enters (true) or leaves (false) it.
    /// </summary>
    public class UIButton : Button, IBaseUIElement
    {
        public event Action<bool> hovered;

        /// <summary>
        /// True while the pointer is over the button; focus alone does not set it.
        /// </summary>
        public bool MouseOver { get; private set; }

        public string ElementText
        {
            get => text;
            set => text = value;
        }

        public UIButton()
        {
            RegisterCallback<PointerEnterEvent>(_ => { MouseOver = true; hovered?.Invoke(true); });
            RegisterCallback<PointerLeaveEvent>(_ => { MouseOver = false; hovered?.Invoke(false); });
            RegisterCallback<FocusInEvent>(_ => hovered?.Invoke(true));
            RegisterCallback<FocusOutEvent>(_ => hovered?.Invoke(false));
        }

        /// <summary>
        /// Lets UXML create a UIButton with Button's attributes.
        /// </summary>
        public new class UxmlFactory : UxmlFactory<UIButton, Button.UxmlTraits> { }
    }
}
