/*
 * Event asset whose Link and Unlink add and remove parameterless handlers on the public Channel
 * delegate; either Invoke overload runs those handlers and can log the asset name.
 */
using UnityEngine;
using Action = System.Action;

namespace Core.Channels
{
    [CreateAssetMenu(menuName = "Core/Channels/Channel")]
    public class ChannelSo : ScriptableObject
    {
        /// <summary>
        /// The field is public and can be assigned null, so both Invoke overloads use a
        /// null-conditional call.
        /// </summary>
        public Action Channel = () => { };

        [Space, SerializeField] private bool _log;

        public void Invoke()
        {
            Channel?.Invoke();

            if (_log)
            {
                Debug.Log($"[{name}] Invoked");
            }
        }

        /// <summary>
        /// Matches the Input System callback signature; the context value is ignored and the same
        /// handlers run.
        /// </summary>
        public void Invoke(UnityEngine.InputSystem.InputAction.CallbackContext arg)
        {
            Channel?.Invoke();

            if (_log)
            {
                Debug.Log($"[{name}] Invoked");
            }
        }

        public void Link(Action onInvoke)
        {
            Channel += onInvoke;
        }

        public void Unlink(Action onInvoke)
        {
            Channel -= onInvoke;
        }
    }
}
