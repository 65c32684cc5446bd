/*
 * Pressing Space while this component is enabled sends this object's transform through the
 * assigned channel; the linked handler logs that transform's GameObject name.
 */
using Core.Channels;
using UnityEngine;

namespace Core {
    public class ChannelTester : MonoBehaviour {
        public ScriptableChannelTransform m_Channel;

        private void OnEnable() {
            // Linked while enabled; OnDisable unlinks it.
            m_Channel.Link(Worked);
        }

        private void OnDisable() {
            m_Channel.Unlink(Worked);
        }

        private void Update() {
            if(Input.GetKeyDown(KeyCode.Space))
              m_Channel.Invoke(transform);
        }

        private void Worked(Transform t) => Debug.Log($"It Works! {t.gameObject.name}");
    }
}
