/*
 * Makes a UI Toolkit label that exposes its text through IBaseUIElement. The interface's default
 * SetText methods, called through the interface type, send plain or localized strings to
 * ElementText. The nested factory lets UXML create UILabel using Label's traits.
 */
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace Core.UIElements
{
    public interface IBaseUIElement
    {
        string ElementText { get; set; }

        void SetText(string text)
        {
            ElementText = text;
        }

        void SetText(LocalizedString text)
        {
            // The localized string is resolved at call time, and the result is then stored through
            // the plain overload.
            SetText(text.GetLocalizedString());
        }
    }

    public class UILabel : Label, IBaseUIElement
    {
        public string ElementText
        {
            get => text;
            set => text = value;
        }
        
        public new class UxmlFactory : UxmlFactory<UILabel, Label.UxmlTraits> { }
    }
}
