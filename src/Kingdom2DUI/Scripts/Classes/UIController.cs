using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

using Core.UIElements;

namespace Kingdom2DUI.Scripts.Classes
{
    /// <summary>
    /// Base of a UI Toolkit screen: the root of the UIDocument on this object, its elements
    /// looked up by name, and a navigation list whose elements the left and right inputs focus
    /// in turn.
    /// </summary>
    [RequireComponent(typeof(UIDocument))]
    public abstract class UIController : MonoBehaviour
    {
        [SerializeField] private List<UIElement> m_Query = new List<UIElement>();

        protected VisualElement _root;

        private readonly List<VisualElement> m_Navigation = new List<VisualElement>();
        private VisualElement m_Selected;

        public List<UIElement> Query => m_Query;

        protected virtual void OnEnable()
        {
            _root = GetComponent<UIDocument>().rootVisualElement;
            UpdateUI();
        }

        protected virtual void Update()
        {
            if (m_Navigation.Count == 0) return;

            if (Core.Input.Left.IsDown)
                Navigate(-1);
            else if (Core.Input.Right.IsDown)
                Navigate(1);
        }

        public UILabel GetLabel(string name) => _root.Q<UILabel>(name);

        public UIButton GetButton(string name) => _root.Q<UIButton>(name);

        public VisualElement GetVisualElement(string name) => _root.Q<VisualElement>(name);

        public void SelectElement(string name) => SelectElement(_root.Q<VisualElement>(name));

        public void SelectElement(VisualElement element)
        {
            m_Selected = element;
            element.Focus();
        }

        /// <summary>
        /// Rebuilds the navigation from the list: entries whose element is no longer in the
        /// document are left out.
        /// </summary>
        public void UpdateUI()
        {
            m_Navigation.Clear();

            foreach (UIElement entry in m_Query)
            {
                VisualElement element = _root.Q<VisualElement>(entry.elementName);
                if (element != null) m_Navigation.Add(element);
            }
        }

        /// <summary>
        /// Focuses the next or previous element, wrapping at the ends; from an element outside
        /// the list it starts at the first.
        /// </summary>
        private void Navigate(int direction)
        {
            int index = Mathf.Max(m_Navigation.IndexOf(m_Selected), 0);
            SelectElement(m_Navigation[(index + direction + m_Navigation.Count) % m_Navigation.Count]);
        }
    }
}
