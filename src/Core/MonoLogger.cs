/*
 * Logs the serialized message during Awake unless m_OnAwake is cleared; both Log overloads can
 * still be called afterwards.
 */
using UnityEngine;

namespace Core {
    public class MonoLogger : MonoBehaviour {
        [Space, SerializeField] private bool m_OnAwake = true;
        [SerializeField] private string m_Message;

        private void Awake() {
            if (m_OnAwake) Log();
        }

        public void Log() => Debug.Log(m_Message);
        public void Log(object message) => Debug.Log(message);
    }
}
