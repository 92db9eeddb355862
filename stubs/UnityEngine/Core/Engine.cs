// Stand-in of the Unity player loop: the scene's objects, the frame (Start, Update, coroutines, Invoke, LateUpdate, OnGUI, end of frame, destroys).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal enum Phase { Start, Update, EndOfFrame }
        internal static readonly object StartMarker = new object();

        internal static readonly List<GameObject> SceneObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();
        internal static readonly List<AsyncOperation> Operations = new List<AsyncOperation>();
        static readonly List<(Object obj, double at)> s_DestroyQueue = new List<(Object, double)>();
        internal static bool InFrame;
        internal static Action EndOfFrameWork;   // e.g. a scene load asked for during the frame

        internal sealed class InvokeEntry
        {
            internal MonoBehaviour Owner;
            internal string Method;
            internal double At;
            internal float Repeat;
        }

        internal static int LiveRootIndex(Transform t) => Array.IndexOf(LiveRoots().ToArray(), t.m_GameObject);

        internal static IEnumerable<GameObject> LiveRoots() =>
            SceneObjects.Where(g => !g.m_Destroyed && g.m_Transform.m_Parent == null).ToArray();

        // ---------------- the frame ----------------
        internal static void Step()
        {
            if (InFrame) throw new InvalidOperationException("EngineHost.Step called from inside a frame");
            InFrame = true;
            try
            {
                Time.Advance();
                Input.BeginFrame();

                foreach (MonoBehaviour mb in Behaviours.ToArray())
                {
                    if (mb.m_Started || !Runs(mb)) continue;
                    mb.m_Started = true;
                    MethodInfo start = Lifecycle.Find(mb.GetType(), "Start");
                    if (start == null) continue;
                    object r = Lifecycle.Call(mb, start, null);
                    if (r is IEnumerator routine && Runs(mb)) mb.StartCoroutine(routine);
                }
                // No FixedUpdate or physics step runs in this frame; Unity calls FixedUpdate
                // before Update, zero or more times a frame at a fixed time step.
                Lifecycle.CallAll("Update");

                foreach (AsyncOperation op in Operations.ToArray())
                {
                    try { op.Tick(); } catch (Exception e) { Debug.LogException(e); op.Finish(); }
                }
                Operations.RemoveAll(o => o.m_IsDone);

                RunCoroutines(Phase.Update);
                RunInvokes();
                Lifecycle.CallAll("LateUpdate");
                Lifecycle.RunOnGUI();
                RunCoroutines(Phase.EndOfFrame);

                // Queued destroys finish only here, after OnGUI and end-of-frame coroutines; Unity
                // finishes them after the current Update loop and before rendering.
                foreach (var d in s_DestroyQueue.ToArray())
                    if (d.at <= Time.s_Time)
                    {
                        s_DestroyQueue.Remove(d);
                        DestroyNow(d.obj);
                    }
                Action work = EndOfFrameWork;
                EndOfFrameWork = null;
                work?.Invoke();

                Behaviours.RemoveAll(b => b.m_Destroyed);
                Coroutines.RemoveAll(c => c.m_Done);
            }
            finally { InFrame = false; }
        }

        static bool Runs(MonoBehaviour mb) =>
            !mb.m_Destroyed && mb.m_Awoken && mb.m_Enabled && mb.m_GameObject.activeInHierarchy;

        static void RunCoroutines(Phase phase)
        {
            foreach (Coroutine co in Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.activeInHierarchy) { co.Stop(); continue; }
                Advance(co, phase);
            }
        }

        static bool Ready(Coroutine co, Phase phase)
        {
            object w = co.m_Wait;
            if (w == StartMarker) return true;
            if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (phase != Phase.Update || Time.s_FrameCount <= co.m_WaitFrame) return false;
            switch (w)
            {
                case WaitForSeconds _: return Time.s_Time + 1e-6 >= co.m_WaitUntil;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case AsyncOperation op: return op.isDone;
                case Coroutine inner: return inner.m_Done;
                default: return true;
            }
        }

        // Runs the coroutine from where it waits until its next wait (or its end).
        internal static void Advance(Coroutine co, Phase phase)
        {
            while (!co.m_Done)
            {
                if (!Ready(co, phase)) return;
                co.m_Wait = null;
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.Stop();
                    return;
                }
                if (co.m_Done) return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finished(co, phase); return; }
                    co.m_Wait = StartMarker;   // the caller goes on at once
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    co.m_Stack.Push(nested);
                    co.m_Wait = StartMarker;
                    continue;
                }
                co.m_Wait = y;
                co.m_WaitFrame = Time.s_FrameCount;
                if (y is WaitForSeconds ws) co.m_WaitUntil = Time.s_Time + ws.m_Seconds;
                return;
            }
        }

        // a coroutine that waits on the one that just ended goes on at once (yield return StartCoroutine(...))
        static void Finished(Coroutine co, Phase phase)
        {
            co.m_Done = true;
            foreach (Coroutine waiter in Coroutines.ToArray())
                if (waiter.m_Wait == (object)co && !waiter.m_Done)
                {
                    waiter.m_Wait = StartMarker;
                    Advance(waiter, phase);
                }
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in Coroutines)
                if (co.m_Owner == (object)mb) co.Stop();
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            Invokes.Add(new InvokeEntry { Owner = mb, Method = method, At = Time.s_Time + Math.Max(0f, time), Repeat = repeat });
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry inv in Invokes.ToArray())
            {
                if (inv.At > Time.s_Time + 1e-6 || !Invokes.Contains(inv)) continue;
                if (inv.Owner.m_Destroyed) { Invokes.Remove(inv); continue; }
                if (inv.Repeat > 0) inv.At += inv.Repeat; else Invokes.Remove(inv);
                MethodInfo m = Lifecycle.Find(inv.Owner.GetType(), inv.Method);
                if (m == null) { Debug.LogError($"Trying to Invoke method: {inv.Owner.GetType().Name}.{inv.Method} couldn't be called."); continue; }
                Lifecycle.Call(inv.Owner, m, null);
            }
        }

        // ---------------- destruction ----------------
        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_DestroyQueue.Add((obj, Time.s_Time + Math.Max(0f, t)));
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                List<GameObject> all = go.Walk(true).ToList();
                var active = all.Where(g => g.activeInHierarchy).ToList();
                foreach (GameObject g in active)
                    foreach (Component c in g.m_Components.ToArray())
                        if (c is MonoBehaviour mb) Lifecycle.Disable(mb);
                foreach (GameObject g in all)
                    foreach (Component c in g.m_Components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Lifecycle.Call(mb, Lifecycle.Find(mb.GetType(), "OnDestroy"), null);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_Components)
                    {
                        if (c is MonoBehaviour mb) Forget(mb);
                        c.m_Destroyed = true;
                    }
                    g.m_Destroyed = true;
                }
                go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
                SceneObjects.RemoveAll(g => g.m_Destroyed);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb)
                {
                    if (comp.m_GameObject.activeInHierarchy) Lifecycle.Disable(mb);
                    if (mb.m_Awoken) Lifecycle.Call(mb, Lifecycle.Find(mb.GetType(), "OnDestroy"), null);
                    Forget(mb);
                }
                comp.m_GameObject.m_Components.Remove(comp);
                comp.m_Destroyed = true;
            }
            else obj.m_Destroyed = true;
        }

        static void Forget(MonoBehaviour mb)
        {
            StopCoroutines(mb);
            Invokes.RemoveAll(i => i.Owner == (object)mb);
        }

        // ---------------- objects built off-scene (clones, scene builds) enter the scene ----------------
        static int s_Building;
        static readonly List<GameObject> s_Built = new List<GameObject>();

        // While a scene is being built, new GameObjects wait off-scene; their Awake/OnEnable run once the build is done, as on a scene load.
        internal static bool Building => s_Building > 0;
        internal static void NoteBuilt(GameObject go) => s_Built.Add(go);

        internal static void BuildScene(Action build)
        {
            s_Building++;
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { s_Building--; }
            if (s_Building == 0)
            {
                var built = s_Built.Where(g => !g.m_Destroyed).ToList();
                s_Built.Clear();
                Materialize(built);
            }
        }

        internal static void Materialize(List<GameObject> objects)
        {
            if (Building) { s_Built.AddRange(objects); return; }
            foreach (GameObject g in objects)
            {
                g.m_IsAsset = false;
                SceneObjects.Add(g);
                foreach (Component c in g.m_Components)
                    if (c is MonoBehaviour mb && !Behaviours.Contains(mb)) Behaviours.Add(mb);
            }
            var set = new HashSet<GameObject>(objects);
            foreach (GameObject g in objects)
            {
                Transform p = g.m_Transform.m_Parent;
                if ((p == null || !set.Contains(p.m_GameObject)) && g.activeInHierarchy) Lifecycle.Activate(g);
            }
        }

        // ---------------- reset ----------------
        internal static void Reset()
        {
            foreach (GameObject g in SceneObjects)
            {
                foreach (Component c in g.m_Components) c.m_Destroyed = true;
                g.m_Destroyed = true;
            }
            SceneObjects.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Operations.Clear();
            s_DestroyQueue.Clear();
            s_Built.Clear();
            s_Building = 0;
            EndOfFrameWork = null;
            InFrame = false;
        }
    }

    // Unity's messages (Awake, OnEnable, Start, Update ...) found by name on the script's class, any visibility.
    internal static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string name)
        {
            if (s_Cache.TryGetValue((type, name), out MethodInfo m)) return m;
            m = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethods(Flags).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0 && !x.IsGenericMethodDefinition);
                if (m != null) break;
            }
            s_Cache[(type, name)] = m;
            return m;
        }

        // a method taking no argument or one argument that accepts value
        internal static MethodInfo FindMessage(Type type, string name, object value)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0) return m;
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) return m;
                }
            }
            return null;
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            if (m == null) return null;
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogException(e); return null; }
        }

        internal static void Awake(MonoBehaviour mb)
        {
            if (mb.m_Awoken) return;
            mb.m_Awoken = true;
            Call(mb, Find(mb.GetType(), "Awake"), null);
        }
        internal static void Enable(MonoBehaviour mb)
        {
            if (mb.m_OnEnableCalled || mb.m_Destroyed) return;
            mb.m_OnEnableCalled = true;
            Call(mb, Find(mb.GetType(), "OnEnable"), null);
        }
        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_OnEnableCalled) return;
            mb.m_OnEnableCalled = false;
            Call(mb, Find(mb.GetType(), "OnDisable"), null);
        }
        // the object is active: Awake (once), then OnEnable if enabled
        internal static void Wake(MonoBehaviour mb)
        {
            Awake(mb);
            if (mb.m_Enabled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) Enable(mb);
        }

        // go just became active in the hierarchy: wake it and every descendant that is active too
        internal static void Activate(GameObject go)
        {
            foreach (GameObject g in Subtree(go))
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_Destroyed && !g.m_IsAsset) Wake(mb);
            }
        }

        // go just became inactive: OnDisable and coroutines stop for it and its descendants that were active
        internal static void Deactivate(GameObject go)
        {
            foreach (GameObject g in Subtree(go))
                foreach (Component c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb)
                    {
                        Disable(mb);
                        Engine.StopCoroutines(mb);
                    }
        }

        // go, then its descendants whose own activeSelf is true (inactive branches are left out)
        static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf && !child.m_GameObject.m_Destroyed)
                    foreach (GameObject g in Subtree(child.m_GameObject)) yield return g;
        }

        internal static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in Engine.Behaviours.ToArray())
            {
                if (!mb.m_Started || mb.m_Destroyed || !mb.m_Enabled || !mb.m_GameObject.activeInHierarchy) continue;
                MethodInfo m = Find(mb.GetType(), message);
                if (m != null) Call(mb, m, null);
            }
        }

        // OnGUI as Unity sends it: Layout and Repaint, then Layout and the frame's mouse event if there is one
        internal static void RunOnGUI()
        {
            var events = new List<Event> { new Event { type = EventType.Layout }, new Event { type = EventType.Repaint } };
            Event input = Input.FrameEvent();
            if (input != null) { events.Add(new Event { type = EventType.Layout, mousePosition = input.mousePosition }); events.Add(input); }
            var guis = Engine.Behaviours.Where(mb => Find(mb.GetType(), "OnGUI") != null).ToArray();
            foreach (Event e in events)
            {
                Event.current = e;
                foreach (MonoBehaviour mb in guis)
                    if (mb.m_Started && !mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject.activeInHierarchy)
                        Call(mb, Find(mb.GetType(), "OnGUI"), null);
            }
            Event.current = input ?? events[1];
        }

        internal static void Broadcast(string message, object arg)
        {
            foreach (MonoBehaviour mb in Engine.Behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) continue;
                MethodInfo m = FindMessage(mb.GetType(), message, arg);
                if (m != null) Call(mb, m, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
        }
    }
}
