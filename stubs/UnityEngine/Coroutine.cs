// Stand-in for UnityEngine's coroutine types (the Unity engine is not here): Coroutine,
// YieldInstruction, WaitForSeconds, WaitForEndOfFrame and AsyncOperation, run by FrameLoop.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class YieldInstruction
    {
    }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool finished;
        internal object wait;
        internal int yieldFrame;
        internal float resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
            stack.Push(routine);
        }
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed partial class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed partial class WaitForFixedUpdate : YieldInstruction
    {
    }

    public partial class AsyncOperation : YieldInstruction
    {
        private bool _isDone;
        public bool isDone { get { return _isDone; } }
        /// <summary>
        /// Only 0 until the load completes and 1 after it, with none of the values in between that
        /// Unity reports.
        /// </summary>
        public float progress { get { return _isDone ? 1f : 0f; } }
        public int priority;
        /// <summary>
        /// Unity holds the load at progress 0.9 while this is false; the frame loop shown completes
        /// the load whatever it holds.
        /// </summary>
        public bool allowSceneActivation = true;
        internal void Complete() { _isDone = true; }
    }
}
