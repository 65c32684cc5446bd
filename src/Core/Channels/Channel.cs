using Core.Channels;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Core.Channels
{
    /// <summary>
    /// This class provides functions for linking UI elements and methods to package Channels
    /// </summary>
    public static class Channel
    {
        #region Private Properties
        /// <summary>
        /// Holds channels without parameters, keyed by channel name; each name maps to exactly one
        /// instance.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, ChannelInfo> m_NonTypedChannels = default;
        /// <summary>
        /// Outer key is the hash of the comma-joined full type names, inner key is the channel
        /// name, so the same name with different parameter types gives separate channels.
        /// </summary>
        private static System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<string, ChannelInfoBase>> m_TypedChannels = default;
        /// <summary>
        /// The listener each lifebar slider was linked with, keyed by slider and channel name, so
        /// its unlink removes that same listener.
        /// </summary>
        private static System.Collections.Generic.Dictionary<(Slider, string), Action<float>> m_Lifebars = new();
        #endregion

        #region Private Methods
        /// <summary>
        /// The method will be called before the first scene is loaded
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        internal static void Init()
        {
            // Both tables are rebuilt here, so channels from a previous play session are dropped
            // before any scene loads, even when domain reload is disabled.
            m_NonTypedChannels = new System.Collections.Generic.Dictionary<string, ChannelInfo>();
            m_TypedChannels = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<string, ChannelInfoBase>>();
            m_Lifebars = new System.Collections.Generic.Dictionary<(Slider, string), Action<float>>();
            
            // This runs before the first scene loads, so only objects that already exist at that
            // point are found here.
            var channels = GameObject.FindObjectsOfType<ScriptableChannelBase>();
            if (channels == null)
                return;
            for (int i = 0; i < channels.Length; i++)
            {
                // Lets each found object register its own event with the freshly built tables.
                channels[i].LinkTheUnityEvent();
            }
        }
        #endregion

        #region Public Methods

        #region Channel
        /// <summary>
        /// Creates a new instance or finds the instance in the dictionary
        /// </summary>
        /// <param name="name">The name of the channel</param>
        /// <typeparam name="T">The parameter type of this delegate</typeparam>
        /// <returns>The one instance of a channel</returns>
        public static ChannelInfo<T> Get<T>(string name)
        {
            // The cast gives null only if a different channel type is already stored under the
            // same hash and name.
            return Get(name, typeof(T)) as ChannelInfo<T>;
        }

        /// <summary>
        /// Creates a new instance or finds the instance in the dictionary 
        /// </summary>
        /// <param name="name">The name of the channel</param>
        /// <typeparam name="T">The first parameter type of this delegate</typeparam>
        /// <typeparam name="T2">The second parameter type of this delegate</typeparam>
        /// <returns>The one instance of a channel</returns>
        public static ChannelInfo<T, T2> Get<T, T2>(string name)
        {
            return Get(name, typeof(T), typeof(T2)) as ChannelInfo<T, T2>;
        }

        /// <summary>
        /// Creates a new instance or finds the instance in the dictionary
        /// </summary>
        /// <param name="name">The name of the channel</param>
        /// <typeparam name="T">The first parameter type of this delegate</typeparam>
        /// <typeparam name="T2">The second parameter type of this delegate</typeparam>
        /// <typeparam name="T3">The third parameter type of this delegate</typeparam>
        /// <returns>The one instance of a channel</returns>
        public static ChannelInfo<T, T2, T3> Get<T, T2, T3>(string name)
        {
            return Get(name, typeof(T), typeof(T2), typeof(T3)) as ChannelInfo<T, T2, T3>;
        }

        /// <summary>
        /// Creates a new instance or finds the instance in the dictionary
        /// </summary>
        /// <param name="name">The name of the channel</param>
        /// <param name="type">The parameter types of the delegate</param>
        /// <returns>The one instance of a channel</returns>
        public static ChannelInfoBase Get(string name, params Type[] type)
        {
            // A null array falls back to the parameterless channel; an empty array does not,
            // because it reaches the switch and ends up with the one-parameter definition.
            if (type == null)
            {
                return Get(name);
            }
            else
            {
                m_TypedChannels ??= new ();
                // The key is a hash of the joined names, for example "System.Single,System.Int32".
                // Two different type lists whose hashes collide would share one inner table.
                // String hashes are not stable between runs, so this key must never be saved.
                var id = string.Join(",", type.Select(x => x.FullName)).GetHashCode();
                // One, or any count other than two or three, selects the one-parameter definition;
                // MakeGenericType then throws when the argument count does not match it.
                var definition = type.Length switch
                {
                    2 => typeof(ChannelInfo<,>),
                    3 => typeof(ChannelInfo<,,>),
                    _ => typeof(ChannelInfo<>)
                };
                if (!m_TypedChannels.TryGetValue(id, out var channelsByName))
                {
                    System.Collections.Generic.Dictionary<string, ChannelInfoBase> channel = new ();
                    m_TypedChannels.Add(id, channel);
                    
                    // The channel type is built by reflection and given the name through its
                    // constructor, so every ChannelInfo variant must keep a public constructor
                    // that takes a single string.
                    ChannelInfoBase channelInfo = Activator.CreateInstance(definition.MakeGenericType(type), name) as ChannelInfoBase;
                    channel.Add(name, channelInfo);
                    
                    return channelInfo;
                }
                else
                {
                    if (!channelsByName.TryGetValue(name, out var existing))
                    {
                        ChannelInfoBase channelInfo = Activator.CreateInstance(definition.MakeGenericType(type),name) as ChannelInfoBase;
                        channelsByName.Add(name, channelInfo);
                        return channelInfo;
                    }
                    return existing;
                }
            }
        }

        /// <summary>
        /// Creates a new instance or finds the instance in the dictionary 
        /// </summary>
        /// <param name="name">The name of the channel</param>
        /// <param name="type">The name of the delegate types</param>
        /// <returns>The one instance of a channel</returns>
        public static ChannelInfoBase Get(string name, params string[] type)
        {
            // GetType returns null when any name is not found.
            var types = GetType(type) ?? throw new Exception("Type not found");
            return Get(name, types);
        }

        /// <summary>
        /// Creates a new instance or finds the instance in the dictionary 
        /// </summary>
        /// <param name="name">The name of the channel</param>
        /// <returns>The instance of a channel</returns>
        public static ChannelInfo Get(string name)
        {
            m_NonTypedChannels ??= new ();
            if (!m_NonTypedChannels.TryGetValue(name, out var channel))
            {
                ChannelInfo info = new(name);
                m_NonTypedChannels.Add(name, info);
                return info;
            }
            return channel;
        }

        private static Type[] GetType(params string[] typeName)
        {
            Type[] type = new Type[typeName.Length];
            
            for (int i = 0; i < typeName.Length; i++)
            {
                // Assemblies are searched in reverse load order, so if two assemblies define the
                // same full name, the one loaded later is used.
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Reverse())
                {
                    // Assembly.GetType needs the full namespace-qualified name, and it only finds
                    // types in that particular assembly.
                    Type getType = assembly.GetType(typeName[i]);
                    if (getType != null)
                    {
                        type[i] = getType;
                        break;
                    }
                }
            }
            
            return type.Contains(null) ? null : type;
        }

        /// <summary>
        /// Invokes the action of the channel
        /// </summary>
        /// <param name="name">The name of the channel</param>
        public static void Invoke(string name)
        {
            // Invoking a name that has never been used creates an empty channel first, so the call
            // does nothing instead of throwing.
            Get(name).Invoke();
        }

        /// <summary>
        /// Invokes the action of the channel
        /// </summary>
        /// <param name="name">The name of the channel</param>
        /// <param name="arg">The argument</param>
        /// <typeparam name="T">The parameter type of this delegate</typeparam>
        public static void Invoke<T>(string name, T arg)
        {
            Get<T>(name).Invoke(arg);
        }

        /// <summary>
        /// Invokes the action of the channel
        /// </summary>
        /// <param name="name">The name of the channel</param>
        /// <param name="arg">The argument</param>
        /// <param name="arg2">The argument</param>
        /// <typeparam name="T">The first parameter type of this delegate</typeparam>
        /// <typeparam name="T2">The second parameter type of this delegate</typeparam>
        public static void Invoke<T, T2>(string name, T arg, T2 arg2)
        {
            Get<T, T2>(name).Invoke(arg, arg2);
        }

        /// <summary>
        /// Invokes the action of the channel
        /// </summary>
        /// <param name="name">The name of the channel</param>
        /// <param name="arg">The argument</param>
        /// <param name="arg2">The argument</param>
        /// <param name="arg3">The argument</param>
        /// <typeparam name="T">The first parameter type of this delegate</typeparam>
        /// <typeparam name="T2">The second parameter type of this delegate</typeparam>
        /// <typeparam name="T3">The third parameter type of this delegate</typeparam>
        public static void Invoke<T, T2, T3>(string name, T arg, T2 arg2, T3 arg3)
        {
            Get<T, T2, T3>(name).Invoke(arg, arg2, arg3);
        }
        #endregion

        #region Link
        #region Button
        /// <summary>
        /// Link the UI button to a package channel
        /// </summary>
        /// <param name="btn">The button with a listener</param>
        /// <param name="channel">The name of the channel</param>
        public static void LinkButton(Button btn, string channel)
        {
            // Unlinking works only because the same cached instance is returned for a name, so the
            // delegate built from its Invoke method compares as equal.
            btn.onClick.AddListener(Get(channel).Invoke);
        }

        /// <summary>
        /// Link the UI buttons to a package channels
        /// </summary>
        /// <param name="target">The target of this operation</param>
        public static void LinkButton(params (Button, string)[] target)
        {
            for (int i = 0; i < target.Length; i++)
            {
                LinkButton(target[i].Item1, target[i].Item2);
            }
        }

        /// <summary>
        /// Unlink the UI button from a package channel
        /// </summary>
        /// <param name="btn">The button with a listener</param>
        /// <param name="channel">The name of the channel</param>
        public static void UnlinkButton(Button btn, string channel)
        {
            btn.onClick.RemoveListener(Get(channel).Invoke);
        }

        /// <summary>
        /// Unlink the UI buttons from a package channels
        /// </summary>
        /// <param name="target">The target of this operation</param>
        public static void UnlinkButton(params (Button, string)[] target)
        {
            for (int i = 0; i < target.Length; i++)
            {
                UnlinkButton(target[i].Item1, target[i].Item2);
            }
        }
        #endregion
        
        #region Slider
        /// <summary>
        /// Link the UI Slider to a float channel
        /// </summary>
        /// <param name="slider">The slider that shows the value</param>
        /// <param name="floatChannel">The name of the channel</param>
        public static void LinkLifebar(Slider slider, string floatChannel)
        {
            // The lambda is kept, so the unlink method below can remove this same listener.
            Get<float>(floatChannel).Link(m_Lifebars[(slider, floatChannel)] = x => slider.value = x);
        }

        /// <summary>
        /// Link the UI sliders to a package channels
        /// </summary>
        /// <param name="target">The target of this operation</param>
        public static void LinkLifebar(params (Slider, string)[] target)
        {
            for (int i = 0; i < target.Length; i++)
            {
                LinkLifebar(target[i].Item1, target[i].Item2);
            }
        }
        
        /// <summary>
        /// Unlink the UI Slider from a float channel
        /// </summary>
        /// <param name="slider">The slider that shows the value</param>
        /// <param name="floatChannel">The name of the channel</param>
        public static void UnlinkLifebar(Slider slider, string floatChannel)
        {
            // Removes the listener kept when the slider was linked.
            if (m_Lifebars.Remove((slider, floatChannel), out var lifebar))
                Get<float>(floatChannel).Unlink(lifebar);
        }
        
        /// <summary>
        /// Unlink the UI sliders from a package channels
        /// </summary>
        /// <param name="target">The target of this operation</param>
        public static void UnlinkLifebar(params (Slider, string)[] target)
        {
            for (int i = 0; i < target.Length; i++)
            {
                UnlinkLifebar(target[i].Item1, target[i].Item2);
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// Link your own code to a package channel
        /// </summary>
        /// <param name="method">The code to execute</param>
        /// <param name="channel">The name of the channel</param>
        public static void LinkMethod(Action method, string channel)
        {
            // To unlink later, pass the same delegate instance; a lambda written again at the call
            // site is a different delegate.
            Get(channel).Link(method);
        }

        /// <summary>
        /// Link your own code to a package channels
        /// </summary>
        /// <param name="target">The target of this operation</param>
        public static void LinkMethod(params (Action, string)[] target)
        {
            for (int i = 0; i < target.Length; i++)
            {
                LinkMethod(target[i].Item1, target[i].Item2);
            }
        }
        
        /// <summary>
        /// Unlink your own code from a package channel
        /// </summary>
        /// <param name="method">The code to execute</param>
        /// <param name="channel">The name of the channel</param>
        public static void UnlinkMethod(Action method, string channel)
        {
            Get(channel).Unlink(method);
        }

        /// <summary>
        /// Unlink your own code from a package channels
        /// </summary>
        /// <param name="target">The target of this operation</param>
        public static void UnlinkMethod(params (Action, string)[] target)
        {
            for (int i = 0; i < target.Length; i++)
            {
                UnlinkMethod(target[i].Item1, target[i].Item2);
            }
        }
        #endregion

        #region Generic
        /// <summary>
        /// Link your own code to a package channel
        /// </summary>
        /// <param name="method">The code to execute</param>
        /// <param name="channel">The name of the channel</param>
        public static void LinkMethod<T>(Action<T> method, string channel)
        {
            // Uses the one-parameter channel for T, which is separate from the parameterless
            // channel with the same name.
            Get<T>(channel).Link(method);
        }

        /// <summary>
        /// Link your own code to a package channels
        /// </summary>
        /// <param name="target">The target of this operation</param>
        public static void LinkMethod<T>(params (Action<T>, string)[] target)
        {
            for (int i = 0; i < target.Length; i++)
            {
                LinkMethod(target[i].Item1, target[i].Item2);
            }
        }
        
        /// <summary>
        /// Unlink your own code from a package channel
        /// </summary>
        /// <param name="method">The code to execute</param>
        /// <param name="channel">The name of the channel</param>
        public static void UnlinkMethod<T>(Action<T> method, string channel)
        {
            Get<T>(channel).Unlink(method);
        }

        /// <summary>
        /// Unlink your own code from a package channels
        /// </summary>
        /// <param name="target">The target of this operation</param>
        public static void UnlinkMethod<T>(params (Action<T>, string)[] target)
        {
            for (int i = 0; i < target.Length; i++)
            {
                UnlinkMethod(target[i].Item1, target[i].Item2);
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
