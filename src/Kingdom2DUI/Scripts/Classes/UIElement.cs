using System;
using UnityEngine.Localization;

namespace Kingdom2DUI.Scripts.Classes
{
    /// <summary>
    /// Entry of a UIController's navigation list: the element is found by its name.
    /// </summary>
    [Serializable]
    public class UIElement
    {
        public string elementName;
        public LocalizedString elementText;
        public InterfaceElementType elementType;
    }
}
