/*
 * Components that bind a ScriptableChannel asset to a serialized UnityEvent: while enabled, the
 * channel calls Invoke, which raises m_OnCall with the channel's arguments. Code can also attach
 * plain C# delegates through Append and detach them with Remove. Each delegate is wrapped in a
 * UnityAction, and m_Appended keeps that wrapper because UnityEvent.RemoveListener only removes
 * the exact instance that was added. The parameterless class and the one-, two- and three-argument
 * generic classes repeat the same pattern, and the closed classes at the end give Unity
 * non-generic components to attach.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Channels
{
    /// <summary>
    /// Has no members and only gives every variant below a shared non-generic type.
    /// </summary>
    public abstract class ChannelActionBase : MonoBehaviour { }

    public class ChannelAction : ChannelActionBase
    {
        [SerializeField] private ScriptableChannel m_Channel;

        [Space, SerializeField] private UnityEvent m_OnCall;

        /// <summary>
        /// The key is the caller's delegate and the value is the wrapper registered on m_OnCall;
        /// entries exist only for non-null delegates.
        /// </summary>
        private readonly Dictionary<Action, UnityAction> m_Appended = new();

        private void OnEnable()
        {
            // Each enable links a new method-group delegate, and Unlink still removes it because
            // delegates with the same target and method compare equal.
            m_Channel.Link(Invoke);
        }

        /// <summary>
        /// Unlinking here means events raised while the component is disabled never reach m_OnCall.
        /// </summary>
        private void OnDisable()
        {
            m_Channel.Unlink(Invoke);
        }

        public void Append(Action evt)
        {
            // A null delegate gets a new wrapper that does nothing and is not recorded, so only
            // RemoveListeners can take it off again.
            UnityAction call = evt != null && m_Appended.TryGetValue(evt, out var appended) ? appended : () => evt?.Invoke();
            if (evt != null)
            {
                // Appending the same delegate twice adds its one wrapper twice, so Remove removes
                // both listeners.
                m_Appended[evt] = call;
            }
            m_OnCall.AddListener(call);
        }

        public void Remove(Action evt)
        {
            // Delegates that are null or were never appended are ignored.
            if (evt != null && m_Appended.TryGetValue(evt, out var call))
            {
                m_Appended.Remove(evt);
                m_OnCall.RemoveListener(call);
            }
        }

        public void RemoveListeners()
        {
            // RemoveAllListeners clears only listeners added at runtime; persistent listeners set
            // in the inspector still fire.
            m_OnCall.RemoveAllListeners();
            m_Appended.Clear();
        }

        public void Invoke()
        {
            // Public, so it can also be called directly to raise the event without the channel
            // firing.
            m_OnCall?.Invoke();
        }
    }

    /// <summary>
    /// The TChannelType constraint ties the serialized channel to the same single payload type as
    /// the UnityEvent.
    /// </summary>
    public abstract class ChannelAction<T, TChannelType> : ChannelActionBase where TChannelType : ScriptableChannel<T>
    {
        [SerializeField] private TChannelType m_Channel;

        [Space, SerializeField] private UnityEvent<T> m_OnCall;

        private readonly Dictionary<Action<T>, UnityAction<T>> m_Appended = new();

        private void OnEnable()
        {
            m_Channel.Link(Invoke);
        }

        private void OnDisable()
        {
            m_Channel.Unlink(Invoke);
        }

        public void Append(Action<T> evt)
        {
            // Wraps the delegate as the parameterless Append does: a repeated delegate reuses its
            // stored wrapper, and a null one gets an unrecorded no-op wrapper.
            UnityAction<T> call = evt != null && m_Appended.TryGetValue(evt, out var appended) ? appended : (T x) => evt?.Invoke(x);
            if (evt != null)
            {
                m_Appended[evt] = call;
            }
            m_OnCall.AddListener(call);
        }

        public void Remove(Action<T> evt)
        {
            if (evt != null && m_Appended.TryGetValue(evt, out var call))
            {
                m_Appended.Remove(evt);
                m_OnCall.RemoveListener(call);
            }
        }

        public void RemoveListeners()
        {
            m_OnCall.RemoveAllListeners();
            m_Appended.Clear();
        }

        public void Invoke(T value)
        {
            m_OnCall?.Invoke(value);
        }
    }
    
    /// <summary>
    /// Two-argument form of the same pattern; the channel and the event both carry (T, T2).
    /// </summary>
    public abstract class ChannelAction<T, T2, TChannelType> : ChannelActionBase where TChannelType : ScriptableChannel<T, T2>
    {
        [SerializeField] private TChannelType m_Channel;

        [Space, SerializeField] private UnityEvent<T, T2> m_OnCall;

        private readonly Dictionary<Action<T, T2>, UnityAction<T, T2>> m_Appended = new();

        private void OnEnable()
        {
            m_Channel.Link(Invoke);
        }

        private void OnDisable()
        {
            m_Channel.Unlink(Invoke);
        }

        public void Append(Action<T, T2> evt)
        {
            UnityAction<T, T2> call = evt != null && m_Appended.TryGetValue(evt, out var appended) ? appended : (T x, T2 y) => evt?.Invoke(x, y);
            if (evt != null)
            {
                m_Appended[evt] = call;
            }
            m_OnCall.AddListener(call);
        }

        public void Remove(Action<T, T2> evt)
        {
            if (evt != null && m_Appended.TryGetValue(evt, out var call))
            {
                m_Appended.Remove(evt);
                m_OnCall.RemoveListener(call);
            }
        }

        public void RemoveListeners()
        {
            m_OnCall.RemoveAllListeners();
            m_Appended.Clear();
        }

        public void Invoke(T value, T2 value2)
        {
            m_OnCall?.Invoke(value, value2);
        }
    }
    
    /// <summary>
    /// Three-argument form; Append, Remove and RemoveListeners behave as in the one-argument class.
    /// </summary>
    public abstract class ChannelAction<T, T2, T3, TChannelType> : ChannelActionBase where TChannelType : ScriptableChannel<T, T2, T3>
    {
        [SerializeField] private TChannelType m_Channel;

        [Space, SerializeField] private UnityEvent<T, T2, T3> m_OnCall;

        private readonly Dictionary<Action<T, T2, T3>, UnityAction<T, T2, T3>> m_Appended = new();

        private void OnEnable()
        {
            m_Channel.Link(Invoke);
        }

        private void OnDisable()
        {
            m_Channel.Unlink(Invoke);
        }

        public void Append(Action<T, T2, T3> evt)
        {
            UnityAction<T, T2, T3> call = evt != null && m_Appended.TryGetValue(evt, out var appended) ? appended : (T x, T2 y, T3 z) => evt?.Invoke(x, y, z);
            if (evt != null)
            {
                m_Appended[evt] = call;
            }
            m_OnCall.AddListener(call);
        }

        public void Remove(Action<T, T2, T3> evt)
        {
            if (evt != null && m_Appended.TryGetValue(evt, out var call))
            {
                m_Appended.Remove(evt);
                m_OnCall.RemoveListener(call);
            }
        }

        public void RemoveListeners()
        {
            m_OnCall.RemoveAllListeners();
            m_Appended.Clear();
        }

        public void Invoke(T value, T2 value2, T3 value3)
        {
            m_OnCall?.Invoke(value, value2, value3);
        }
    }

    /// <summary>
    /// Each closed class pairs one payload type with the matching ScriptableChannel subclass.
    /// </summary>
    public class ChannelActionBool : ChannelAction<bool, ScriptableChannelbool> { }
    public class ChannelActionFloat : ChannelAction<float, ScriptableChannelfloat> { }
    public class ChannelActionInt : ChannelAction<int, ScriptableChannelint> { }
    public class ChannelActionString : ChannelAction<string, ScriptableChannelstring> { }
    public class ChannelActionVector2 : ChannelAction<Vector2, ScriptableChannelVector2> { }
    public class ChannelActionVector3 : ChannelAction<Vector3, ScriptableChannelVector3> { }
    public class ChannelActionGameObject : ChannelAction<GameObject, ScriptableChannelGameObject> { }
    public class ChannelActionTransform : ChannelAction<Transform, ScriptableChannelTransform> { }
    public class ChannelActionMonoBehaviour : ChannelAction<MonoBehaviour, ScriptableChannelMonoBehaviour> { }
    public class ChannelActionScriptableObject : ChannelAction<ScriptableObject, ScriptableChannelScriptableObject> { }
    public class ChannelActionCollider : ChannelAction<Collider, ScriptableChannelCollider> { }
    public class ChannelActionCollider2D : ChannelAction<Collider2D, ScriptableChannelCollider2D> { }
    public class ChannelActionMaterial : ChannelAction<Material, ScriptableChannelMaterial> { }
    public class ChannelActionRigidbody : ChannelAction<Rigidbody, ScriptableChannelRigidbody> { }
    public class ChannelActionRigidbody2D : ChannelAction<Rigidbody2D, ScriptableChannelRigidbody2D> { }
    public class ChannelActionSpriteRenderer : ChannelAction<SpriteRenderer, ScriptableChannelSpriteRenderer> { }
    public class ChannelActionMeshRenderer : ChannelAction<MeshRenderer, ScriptableChannelMeshRenderer> { }
}
