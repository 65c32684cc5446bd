// Stand-in for UnityEngine.UIElements (UI Toolkit): UIDocument, the component whose root element
// holds a clone of its VisualTreeAsset.
using System;

namespace UnityEngine.UIElements
{
    public class UIDocument : MonoBehaviour
    {
        [SerializeField] private VisualTreeAsset m_VisualTreeAsset;

        [NonSerialized] private TemplateContainer m_Root;

        /// <summary>
        /// Setting another asset replaces the root's content with a clone of it.
        /// </summary>
        public VisualTreeAsset visualTreeAsset
        {
            get => m_VisualTreeAsset;
            set
            {
                m_VisualTreeAsset = value;
                if (m_Root == null)
                    return;
                m_Root.Clear();
                value?.CloneTree(m_Root);
            }
        }

        /// <summary>
        /// Built from the asset on first use and kept for the component's life.
        /// </summary>
        public VisualElement rootVisualElement
        {
            get
            {
                if (m_Root == null)
                {
                    m_Root = new TemplateContainer(name);
                    m_VisualTreeAsset?.CloneTree(m_Root);
                }
                return m_Root;
            }
        }
    }
}
