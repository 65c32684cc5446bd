// Stand-in for the Unity engine (UnityEngine): coroutines and the instructions they yield.
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>A running coroutine; yielding it waits until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly System.Collections.Generic.Stack<IEnumerator> m_Stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal object m_Waiting;
        internal int m_WaitFrame;
        internal int m_WaitTick;
        internal float m_WaitUntil;
        internal bool m_Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) => m_Seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_Seconds;
        private float m_End = -1f;

        public WaitForSecondsRealtime(float time) => m_Seconds = time;

        public override bool keepWaiting
        {
            get
            {
                if (m_End < 0f)
                    m_End = Time.realtimeSinceStartup + m_Seconds;
                if (Time.realtimeSinceStartup < m_End)
                    return true;
                m_End = -1f;
                return false;
            }
        }
    }

    /// <summary>A background operation (a scene load); yielding it waits until it is done.</summary>
    public class AsyncOperation : YieldInstruction
    {
        private float m_Progress;
        internal bool m_IsDone;

        public bool allowSceneActivation { get; set; } = true;

        public virtual float progress => m_IsDone ? 1f : m_Progress;

        public virtual bool isDone => m_IsDone;

        internal void SetProgress(float value) => m_Progress = value;

        internal void Complete() => m_IsDone = true;
    }
}
