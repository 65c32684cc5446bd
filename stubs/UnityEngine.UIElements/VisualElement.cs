// Stand-in for UnityEngine.UIElements (UI Toolkit): the element tree, its names and classes,
// style, transform, picking, focus and event callbacks.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.UIElements
{
    public enum PickingMode
    {
        Position,
        Ignore
    }

    public interface ITransform
    {
        Vector3 position { get; set; }
        Vector3 scale { get; set; }
    }

    public class VisualElement
    {
        private readonly List<VisualElement> m_Children = new List<VisualElement>();
        private readonly List<string> m_Classes = new List<string>();
        private readonly Dictionary<Type, List<(Delegate key, Action<EventBase> call)>> m_Callbacks = new Dictionary<Type, List<(Delegate, Action<EventBase>)>>();
        private FocusController m_FocusController;

        public string name { get; set; }
        public IStyle style { get; } = new InlineStyle();
        public ITransform transform { get; } = new ElementTransform();
        public PickingMode pickingMode { get; set; } = PickingMode.Position;
        public bool focusable { get; set; }
        public VisualElement parent { get; private set; }
        public int childCount => m_Children.Count;
        public VisualElement this[int index] => m_Children[index];

        public void Add(VisualElement child) => Insert(m_Children.Count, child);

        /// <summary>
        /// A child that already has a parent is taken from it first.
        /// </summary>
        public void Insert(int index, VisualElement child)
        {
            if (child == null)
                throw new ArgumentNullException(nameof(child));
            if (child.parent == this && m_Children.IndexOf(child) < index)
                index--;
            child.RemoveFromHierarchy();
            m_Children.Insert(index, child);
            child.parent = this;
        }

        public void Remove(VisualElement child)
        {
            if (child == null || child.parent != this)
                throw new ArgumentException("This VisualElement is not my child");
            RemoveAt(m_Children.IndexOf(child));
        }

        public void RemoveAt(int index)
        {
            VisualElement child = m_Children[index];
            m_Children.RemoveAt(index);
            child.parent = null;
        }

        public void RemoveFromHierarchy() => parent?.Remove(this);

        public void Clear()
        {
            while (m_Children.Count > 0)
                RemoveAt(m_Children.Count - 1);
        }

        /// <summary>
        /// True when the element is this one's descendant at any depth.
        /// </summary>
        public bool Contains(VisualElement child)
        {
            for (VisualElement e = child?.parent; e != null; e = e.parent)
                if (e == this)
                    return true;
            return false;
        }

        public void AddToClassList(string className)
        {
            if (!m_Classes.Contains(className))
                m_Classes.Add(className);
        }

        public void RemoveFromClassList(string className) => m_Classes.Remove(className);

        public bool ClassListContains(string className) => m_Classes.Contains(className);

        public void RegisterCallback<TEventType>(EventCallback<TEventType> callback) where TEventType : EventBase
        {
            if (!m_Callbacks.TryGetValue(typeof(TEventType), out var list))
                m_Callbacks[typeof(TEventType)] = list = new List<(Delegate, Action<EventBase>)>();
            if (!list.Exists(c => c.key == (Delegate)callback))
                list.Add((callback, evt => callback((TEventType)evt)));
        }

        /// <summary>
        /// Dispatches the event to this element, then up its parents if the event bubbles. A host
        /// or a test raises pointer, click and focus events this way.
        /// </summary>
        public void SendEvent(EventBase evt)
        {
            // Dispatch here is immediate, needs no panel and has no trickle-down phase. In Unity,
            // SendEvent goes through the panel's dispatcher, which also runs trickle-down
            // callbacks.
            for (VisualElement e = this; e != null; e = evt.bubbles ? e.parent : null)
                e.HandleEvent(evt);
        }

        protected virtual void HandleEvent(EventBase evt)
        {
            if (!m_Callbacks.TryGetValue(evt.GetType(), out var list))
                return;
            foreach (var callback in list.ToArray())
                callback.call(evt);
        }

        /// <summary>
        /// The focus of the whole tree this element belongs to, kept at its topmost parent.
        /// </summary>
        public FocusController focusController
        {
            get
            {
                VisualElement root = this;
                while (root.parent != null)
                    root = root.parent;
                // A tree with no panel gets its own controller, created on first use at the root.
                // In Unity, focusController comes from the panel and is null for an element
                // outside one.
                return root.m_FocusController ??= new FocusController();
            }
        }

        /// <summary>
        /// Focus ignores focusable here. Unity gives focus only to an element that can grab it,
        /// which among other checks means being focusable and in a panel.
        /// </summary>
        public void Focus() => focusController.SetFocus(this);

        public class UxmlTraits : UnityEngine.UIElements.UxmlTraits
        {
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                if (bag.TryGetAttributeValue("name", out string value))
                    ve.name = value;
                if (bag.TryGetAttributeValue("class", out value))
                    foreach (string className in value.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                        ve.AddToClassList(className);
                if (bag.TryGetAttributeValue("picking-mode", out value))
                    ve.pickingMode = Enum.Parse<PickingMode>(value, true);
                if (bag.TryGetAttributeValue("focusable", out value))
                    ve.focusable = bool.Parse(value);
                if (bag.TryGetAttributeValue("style", out value))
                    foreach (string declaration in value.Split(';', StringSplitOptions.RemoveEmptyEntries))
                        SetStyle(ve.style, declaration.Split(':'));
            }

            /// <summary>
            /// The inline style properties a UXML file may set: display, visibility, position
            /// and opacity; others are ignored.
            /// </summary>
            private static void SetStyle(IStyle style, string[] pair)
            {
                if (pair.Length != 2)
                    return;
                string value = pair[1].Trim();
                switch (pair[0].Trim())
                {
                    case "display":
                        style.display = Enum.Parse<DisplayStyle>(value, true);
                        break;
                    case "visibility":
                        style.visibility = Enum.Parse<Visibility>(value, true);
                        break;
                    case "position":
                        style.position = Enum.Parse<Position>(value, true);
                        break;
                    case "opacity":
                        style.opacity = float.Parse(value, CultureInfo.InvariantCulture);
                        break;
                }
            }
        }

        /// <summary>
        /// Keeps position and scale only; Unity's transform also has a rotation.
        /// </summary>
        private class ElementTransform : ITransform
        {
            public Vector3 position { get; set; } = Vector3.zero;
            public Vector3 scale { get; set; } = Vector3.one;
        }
    }

    /// <summary>
    /// Which element of a tree has the focus; moving it sends FocusOutEvent to the old element and
    /// FocusInEvent to the new one.
    /// </summary>
    public class FocusController
    {
        public VisualElement focusedElement { get; private set; }

        /// <summary>
        /// Only FocusOutEvent and FocusInEvent are sent; Unity also sends BlurEvent and FocusEvent.
        /// </summary>
        internal void SetFocus(VisualElement element)
        {
            VisualElement old = focusedElement;
            if (old == element)
                return;
            focusedElement = element;
            if (old != null)
                old.SendEvent(new FocusOutEvent());
            if (element != null)
                element.SendEvent(new FocusInEvent());
        }
    }

    public static class UQueryExtensions
    {
        /// <summary>
        /// The first element, depth first from the element itself, of the type with the name and
        /// class given (null matches any).
        /// </summary>
        public static T Q<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement
        {
            if (e is T match && (name == null || e.name == name) && (className == null || e.ClassListContains(className)))
                return match;
            for (int i = 0; i < e.childCount; i++)
            {
                T found = e[i].Q<T>(name, className);
                if (found != null)
                    return found;
            }
            return null;
        }

        public static VisualElement Q(this VisualElement e, string name = null)
            => e.Q<VisualElement>(name);
    }
}
