// Stand-in for UnityEngine.UIElements (UI Toolkit): the text elements, Button and TemplateContainer.
using System;

namespace UnityEngine.UIElements
{
    public class TextElement : VisualElement
    {
        public virtual string text { get; set; } = "";

        public new class UxmlTraits : VisualElement.UxmlTraits
        {
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
                if (bag.TryGetAttributeValue("text", out string value))
                    ((TextElement)ve).text = value;
            }
        }
    }

    public class Label : TextElement
    {
        public new class UxmlTraits : TextElement.UxmlTraits { }
    }

    /// <summary>
    /// Raises clicked when it receives a ClickEvent.
    /// </summary>
    public class Button : TextElement
    {
        public event Action clicked;

        public Button()
        {
            focusable = true;
        }

        protected override void HandleEvent(EventBase evt)
        {
            base.HandleEvent(evt);
            if (evt is ClickEvent)
                clicked?.Invoke();
        }

        public new class UxmlTraits : TextElement.UxmlTraits { }
    }

    /// <summary>
    /// The element a VisualTreeAsset's content is cloned into.
    /// </summary>
    public class TemplateContainer : VisualElement
    {
        public TemplateContainer(string templateId)
        {
            this.templateId = templateId;
        }

        public string templateId { get; }
    }
}
