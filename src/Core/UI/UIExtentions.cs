using UnityEngine;

namespace Core.UI
{
    public static class UIExtentions
    {
        /// <summary>
        /// The CanvasGroup of the component's object, added when it has none.
        /// </summary>
        public static CanvasGroup CanvasGroup(this Component component)
        {
            if (!component.TryGetComponent<CanvasGroup>(out var group))
                group = component.gameObject.AddComponent<CanvasGroup>();
            return group;
        }
    }
}
