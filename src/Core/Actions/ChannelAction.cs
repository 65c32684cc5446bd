/*
 * Components that wait for a channel asset to fire and then run an inspector-assigned UnityEvent,
 * either on every event or only on the first one. Each component subscribes its private Invoke
 * while enabled and unsubscribes when disabled, so events raised while it is inactive are not
 * received. The generic base passes the channel's payload into a typed UnityEvent, and the closed
 * subclasses at the end give Unity concrete component types.
 */
using Core.Channels;
using UnityEngine;
using UnityEngine.Events;
using ScriptableObject = UnityEngine.ScriptableObject;

namespace Core.Actions
{
    public class ChannelAction : MonoBehaviour
    {
        [SerializeField] private bool multiple;

        [SerializeField] private Core.Channels.ChannelSo channelSo;

        [Space, SerializeField] private UnityEvent onEvent;

        private void OnEnable()
        {
            // Invoke is passed as a method group, so each call makes a new delegate; Unlink still
            // removes it because delegates with the same target and method compare equal.
            channelSo.Link(Invoke);
        }

        private void OnDisable()
        {
            channelSo.Unlink(Invoke);
        }

        private void Invoke()
        {
            onEvent.Invoke();
            
            if (!multiple)
            {
                // One-shot mode: Destroy takes effect at the end of the frame, and the OnDisable
                // it triggers unlinks the handler.
                Destroy(gameObject);
            }
        }
    }
    
    public abstract class ChannelAction<T> : MonoBehaviour
    {
        [SerializeField] private bool multiple;

        [SerializeField] private Core.Generic.ChannelSo<T> channelSo;
        
        [Space, SerializeField] private UnityEvent<T> onEvent;

        private void OnEnable()
        {
            channelSo.Link(Invoke);
        }

        private void OnDisable()
        {
            channelSo.Unlink(Invoke);
        }

        private void Invoke(T arg)
        {
            onEvent.Invoke(arg);
            
            if (!multiple)
            {
                Destroy(gameObject);
            }
        }
    }

    public class BoolChannelAction : ChannelAction<bool>{ }
    public class FloatChannelAction : ChannelAction<float>{ }
    public class GameChannelAction : ChannelAction<GameObject>{ }
    public class IntChannelAction : ChannelAction<int>{ }
    public class ItemChannelAction : ChannelAction<Core.Itens.ItemSo>{ }
    public class MaterialChannelAction : ChannelAction<Material>{ }
    public class MonobehaviourChannelAction : ChannelAction<MonoBehaviour>{ }
    public class SceneChannelAction : ChannelAction<UnityEngine.SceneManagement.Scene>{ }
    public class ScriptableObjectChannelAction : ChannelAction<ScriptableObject>{ }
    public class SpriteChannelAction : ChannelAction<Sprite>{ }
    public class StringChannelAction : ChannelAction<string>{ }
    public class Texture2DChannelAction : ChannelAction<Texture2D>{ }
    public class Vector2ChannelAction : ChannelAction<Vector2>{ }
    public class Vector3ChannelAction : ChannelAction<Vector3>{ }
}
