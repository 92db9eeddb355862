// Stand-in of Unity's yield instructions (WaitForSeconds on the virtual clock, WaitForEndOfFrame, WaitUntil/WaitWhile, CustomYieldInstruction), Coroutine and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    // A running coroutine: a stack of iterators (a yielded IEnumerator runs nested) and what the top one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        internal readonly string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait = Engine.StartMarker;
        internal int m_WaitFrame;
        internal double m_WaitUntil;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Root = routine;
            m_MethodName = methodName;
            m_Stack.Push(routine);
        }
        internal void Stop() { m_Done = true; m_Stack.Clear(); }
    }

    // Work that finishes over frames (scene loads, asset bundle loads). m_Step runs once per frame until it returns true.
    public class AsyncOperation : YieldInstruction
    {
        internal Func<AsyncOperation, bool> m_Step;
        internal bool m_IsDone;
        internal float m_Progress;
        bool m_AllowSceneActivation = true;

        public bool isDone => m_IsDone;
        public float progress => m_IsDone ? 1f : m_Progress;
        public int priority { get; set; }
        public bool allowSceneActivation { get => m_AllowSceneActivation; set => m_AllowSceneActivation = value; }
        /// <summary>
        /// A handler added after the operation has finished is never called in this stub, while
        /// Unity calls such a handler at once.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal AsyncOperation() { }
        internal AsyncOperation(Func<AsyncOperation, bool> step)
        {
            m_Step = step;
            Engine.Operations.Add(this);
        }
        internal static AsyncOperation Done()
        {
            var op = new AsyncOperation();
            op.m_IsDone = true;
            return op;
        }
        internal void Tick()
        {
            if (m_IsDone) return;
            if (m_Step(this)) Finish();
        }
        internal void Finish()
        {
            m_IsDone = true;
            m_Progress = 1f;
            completed?.Invoke(this);
        }
    }
}
