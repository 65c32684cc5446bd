/*
 * Forwards each 2D trigger entry on this object to an inspector-assigned UnityEvent, passing along
 * the entering collider.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Core {
    public class EventTrigger2D : MonoBehaviour
    {
        [SerializeField] private UnityEvent<Collider2D> m_OnTriggerEnter;

        private void OnTriggerEnter2D(Collider2D collision) {
            m_OnTriggerEnter?.Invoke(collision);
        }
    }
}
