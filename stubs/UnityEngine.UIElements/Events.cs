// Stand-in for UnityEngine.UIElements (UI Toolkit): the events an element's callbacks receive.
namespace UnityEngine.UIElements
{
    public delegate void EventCallback<in TEventType>(TEventType evt);

    public abstract class EventBase
    {
        public virtual bool bubbles => true;
    }

    public abstract class EventBase<T> : EventBase where T : EventBase<T>, new()
    {
    }

    public abstract class PointerEventBase<T> : EventBase<T> where T : PointerEventBase<T>, new()
    {
    }

    public class PointerEnterEvent : PointerEventBase<PointerEnterEvent>
    {
        public override bool bubbles => false;
    }

    public class PointerLeaveEvent : PointerEventBase<PointerLeaveEvent>
    {
        public override bool bubbles => false;
    }

    /// <summary>
    /// A press and release on an element; a Button raises its clicked on it.
    /// </summary>
    public class ClickEvent : PointerEventBase<ClickEvent>
    {
    }

    public abstract class FocusEventBase<T> : EventBase<T> where T : FocusEventBase<T>, new()
    {
    }

    public class FocusInEvent : FocusEventBase<FocusInEvent>
    {
    }

    public class FocusOutEvent : FocusEventBase<FocusOutEvent>
    {
    }
}
