// Stand-in of UnityEngine.Events.UnityEventBase: the runtime listener list (no inspector-made persistent listeners exist here).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
        // Runtime listeners live beside the event, not in it: like Unity's, they are not serialized, so an
        // Instantiate copy of a component starts with none.
        private static readonly ConditionalWeakTable<UnityEventBase, List<Delegate>> s_Calls = new ConditionalWeakTable<UnityEventBase, List<Delegate>>();

        private List<Delegate> m_Calls { get { return s_Calls.GetValue(this, e => new List<Delegate>()); } }

        protected UnityEventBase() { }

        internal void AddCall(Delegate call) {
            if (call == null) throw new ArgumentNullException("call");
            m_Calls.Add(call);
        }

        // Removes every registration of the same target and method, as Unity does.
        internal void RemoveCall(Delegate call) {
            if (call == null) return;
            m_Calls.RemoveAll(d => d.Method == call.Method && Equals(d.Target, call.Target));
        }

        // A snapshot: listeners added or removed while invoking take effect on the next Invoke.
        internal Delegate[] Calls() { return m_Calls.ToArray(); }

        public void RemoveAllListeners() { m_Calls.Clear(); }

        public int GetPersistentEventCount() { return 0; }
        public string GetPersistentMethodName(int index) { throw new ArgumentOutOfRangeException("index"); }

        // Stand-in helper: how many listeners were added at runtime (for the Player's screen and tests).
        public int GetRuntimeListenerCount() { return m_Calls.Count; }

        public override string ToString() { return base.ToString() + " " + GetType().FullName; }
    }
}
