/*
 * Named channels built on multicast delegates, with zero to three arguments. Link adds a target,
 * Unlink removes it, and Invoke calls every linked target in the order they were linked. Each
 * constructor seeds the delegate with an empty lambda that no caller can reference, so it can
 * never be unlinked and m_Channel is never null, which lets Invoke skip a null check.
 */
using System;

namespace Core.Channels
{
    public abstract class ChannelInfoBase
    {
        /// <summary>
        /// Set only in the constructor and exposed read-only through Name.
        /// </summary>
        protected string m_Name;

        public string Name => m_Name;

        protected ChannelInfoBase(string name)
        {
            m_Name = name;
        }
    }

    public class ChannelInfo : ChannelInfoBase
    {
        private Action m_Channel;

        public ChannelInfo(string name) : base(name)
        {
            m_Channel = () => { };
        }

        public void Link(Action target)
        {
            // Linking the same target twice makes it run twice per Invoke; one Unlink removes one
            // occurrence.
            m_Channel += target;
        }

        public void Unlink(Action target)
        {
            m_Channel -= target;
        }

        public void Invoke()
        {
            // An exception thrown by one target stops the targets linked after it from running.
            m_Channel.Invoke();
        }
    }

    public class ChannelInfo<T> : ChannelInfoBase
    {
        private Action<T> m_Channel;

        public ChannelInfo(string name) : base(name)
        {
            m_Channel = (T _) => { };
        }

        public void Link(Action<T> target)
        {
            m_Channel += target;
        }

        public void Unlink(Action<T> target)
        {
            m_Channel -= target;
        }

        public void Invoke(T arg)
        {
            m_Channel.Invoke(arg);
        }
    }
    
    public class ChannelInfo<T, T2> : ChannelInfoBase
    {
        private Action<T, T2> m_Channel;

        public ChannelInfo(string name) : base(name)
        {
            m_Channel = (T _, T2 _3) => { };
        }

        public void Link(Action<T, T2> target)
        {
            m_Channel += target;
        }

        public void Unlink(Action<T, T2> target)
        {
            m_Channel -= target;
        }

        public void Invoke(T arg, T2 arg1)
        {
            m_Channel.Invoke(arg, arg1);
        }
    }
    
    public class ChannelInfo<T, T2, T3> : ChannelInfoBase
    {
        private Action<T, T2, T3> m_Channel;

        public ChannelInfo(string name) : base(name)
        {
            m_Channel = (T _, T2 _2, T3 _3) => { };
        }

        public void Link(Action<T, T2, T3> target)
        {
            m_Channel += target;
        }

        public void Unlink(Action<T, T2, T3> target)
        {
            m_Channel -= target;
        }

        public void Invoke(T arg, T2 arg1, T3 arg2)
        {
            m_Channel.Invoke(arg, arg1, arg2);
        }
    }
}
