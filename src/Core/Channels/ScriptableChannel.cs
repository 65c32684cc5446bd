/*
 * ScriptableObject assets that each stand for a named channel of zero to three arguments. An asset
 * stores only the name; every Invoke, Link and Unlink call looks the channel up through
 * Channel.Get with that name and forwards to it, so no subscriber list is kept in the asset
 * itself. LinkTheUnityEvent subscribes the asset's own serialized UnityEvent, so responses
 * assigned in the inspector run whenever the channel is invoked. The closed classes at the end
 * give one creatable asset type per payload.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Channels
{
    public abstract class ScriptableChannel<T> : ScriptableChannelBase
    {
        /// <summary>
        /// Lookup key passed to Channel.Get; the asset keeps no delegates of its own.
        /// </summary>
        [SerializeField] private string m_ChannelName;

        [Space, SerializeField] private UnityEvent<T> m_OnCalled;

        public void Invoke(T arg)
        {
            // The name is read on every call, so changing m_ChannelName at runtime redirects later
            // calls to another channel.
            Core.Channels.Channel.Get<T>(m_ChannelName).Invoke(arg);
        }

        public void Link(Action<T> target)
        {
            Core.Channels.Channel.Get<T>(m_ChannelName).Link(target);
        }

        public void Unlink(Action<T> target)
        {
            Core.Channels.Channel.Get<T>(m_ChannelName).Unlink(target);
        }

        internal override void LinkTheUnityEvent()
        {
            // The forwarding lambda is not stored, so Unlink cannot remove it, and calling this
            // method twice makes m_OnCalled fire twice per Invoke.
            Core.Channels.Channel.Get<T>(m_ChannelName).Link((T x) => m_OnCalled?.Invoke(x));
        }
    }
    
    /// <summary>
    /// Two-argument form; each call goes through the Channel.Get overload that takes two type
    /// arguments.
    /// </summary>
    public abstract class ScriptableChannel<T, T2> : ScriptableChannelBase
    {
        [SerializeField] private string m_ChannelName;

        [Space, SerializeField] private UnityEvent<T, T2> m_OnCalled;

        public void Invoke(T arg, T2 arg1)
        {
            Core.Channels.Channel.Get<T, T2>(m_ChannelName).Invoke(arg, arg1);
        }

        public void Link(Action<T, T2> target)
        {
            Core.Channels.Channel.Get<T, T2>(m_ChannelName).Link(target);
        }

        public void Unlink(Action<T, T2> target)
        {
            Core.Channels.Channel.Get<T, T2>(m_ChannelName).Unlink(target);
        }

        internal override void LinkTheUnityEvent()
        {
            Core.Channels.Channel.Get<T, T2>(m_ChannelName).Link((T x, T2 y) => m_OnCalled?.Invoke(x, y));
        }
    }
    
    /// <summary>
    /// Three-argument form with the same lookup on every call.
    /// </summary>
    public abstract class ScriptableChannel<T, T2, T3> : ScriptableChannelBase
    {
        [SerializeField] private string m_ChannelName;

        [Space, SerializeField] private UnityEvent<T, T2, T3> m_OnCalled;

        public void Invoke(T arg, T2 arg1, T3 arg2)
        {
            Core.Channels.Channel.Get<T, T2, T3>(m_ChannelName).Invoke(arg, arg1, arg2);
        }

        public void Link(Action<T, T2, T3> target)
        {
            Core.Channels.Channel.Get<T, T2, T3>(m_ChannelName).Link(target);
        }

        public void Unlink(Action<T, T2, T3> target)
        {
            Core.Channels.Channel.Get<T, T2, T3>(m_ChannelName).Unlink(target);
        }

        internal override void LinkTheUnityEvent()
        {
            Core.Channels.Channel.Get<T, T2, T3>(m_ChannelName).Link((T x, T2 y, T3 z) => m_OnCalled?.Invoke(x, y, z));
        }
    }

    /// <summary>
    /// Parameterless channel asset; its calls use the Channel.Get overload that takes no type
    /// arguments.
    /// </summary>
    [CreateAssetMenu(menuName = "ZenteFen/Channels/Channel")]
    public class ScriptableChannel : ScriptableChannelBase
    {
        [SerializeField] private string m_ChannelName;

        [Space, SerializeField] private UnityEvent m_OnCalled;

        public void Invoke()
        {
            Core.Channels.Channel.Get(m_ChannelName).Invoke();
        }

        public void Link(Action target)
        {
            Core.Channels.Channel.Get(m_ChannelName).Link(target);
        }

        public void Unlink(Action target)
        {
            Core.Channels.Channel.Get(m_ChannelName).Unlink(target);
        }

        internal override void LinkTheUnityEvent()
        {
            // The null-conditional covers an unassigned m_OnCalled, and the lambda captures this
            // asset, so the channel keeps a reference to it.
            Core.Channels.Channel.Get(m_ChannelName).Link(() => m_OnCalled?.Invoke());
        }
    }
    
    /// <summary>
    /// Common base that lets other code call LinkTheUnityEvent on any channel asset without knowing
    /// its arguments; internal limits callers to this assembly.
    /// </summary>
    public abstract class ScriptableChannelBase : ScriptableObject
    {
        internal abstract void LinkTheUnityEvent();
    }
    
    /// <summary>
    /// Each closed subclass fixes one payload type and gets its own Create-menu entry, because
    /// Unity cannot create assets of an open generic type.
    /// </summary>
    [CreateAssetMenu(menuName = "ZenteFen/Channels/Bool")]
    public class ScriptableChannelbool : ScriptableChannel<bool> { }
    
    [CreateAssetMenu(menuName = "ZenteFen/Channels/Int")]
    public class ScriptableChannelint : ScriptableChannel<int> { }
    
    [CreateAssetMenu(menuName = "ZenteFen/Channels/Float")]
    public class ScriptableChannelfloat : ScriptableChannel<float> { }
    
    [CreateAssetMenu(menuName = "ZenteFen/Channels/String")]
    public class ScriptableChannelstring : ScriptableChannel<string> { }

    [CreateAssetMenu(menuName = "ZenteFen/Channels/Vector2")]
    public class ScriptableChannelVector2 : ScriptableChannel<Vector2> { }

    [CreateAssetMenu(menuName = "ZenteFen/Channels/Vector3")]
    public class ScriptableChannelVector3 : ScriptableChannel<Vector3> { }

    [CreateAssetMenu(menuName = "ZenteFen/Channels/GameObject")]
    public class ScriptableChannelGameObject : ScriptableChannel<GameObject> { }

    [CreateAssetMenu(menuName = "ZenteFen/Channels/Transform")]
    public class ScriptableChannelTransform : ScriptableChannel<Transform> { }

    [CreateAssetMenu(menuName = "ZenteFen/Channels/MonoBehaviour")]
    public class ScriptableChannelMonoBehaviour : ScriptableChannel<MonoBehaviour> { }
    
    [CreateAssetMenu(menuName = "ZenteFen/Channels/ScriptableObject")]
    public class ScriptableChannelScriptableObject : ScriptableChannel<ScriptableObject> { }

    [CreateAssetMenu(menuName = "ZenteFen/Channels/Collider")]
    public class ScriptableChannelCollider : ScriptableChannel<Collider> { }
    
    [CreateAssetMenu(menuName = "ZenteFen/Channels/Collider2D")]
    public class ScriptableChannelCollider2D : ScriptableChannel<Collider2D> { }

    [CreateAssetMenu(menuName = "ZenteFen/Channels/Material")]
    public class ScriptableChannelMaterial : ScriptableChannel<Material> { }

    [CreateAssetMenu(menuName = "ZenteFen/Channels/Rigidbody")]
    public class ScriptableChannelRigidbody : ScriptableChannel<Rigidbody> { }
    
    [CreateAssetMenu(menuName = "ZenteFen/Channels/Rigidbody2D")]
    public class ScriptableChannelRigidbody2D : ScriptableChannel<Rigidbody2D> { }

    [CreateAssetMenu(menuName = "ZenteFen/Channels/SpriteRenderer")]
    public class ScriptableChannelSpriteRenderer : ScriptableChannel<SpriteRenderer> { }

    [CreateAssetMenu(menuName = "ZenteFen/Channels/MeshRenderer")]
    public class ScriptableChannelMeshRenderer : ScriptableChannel<MeshRenderer> { }
}
