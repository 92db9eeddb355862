// The host's handle on the engine stand-in (not a Unity API): builds scenes through SceneBuilder, runs frames, resets, and makes taps and drags as the EventSystem would deliver them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class EngineHost
    {
        // Builds the named scene's root objects (SceneManager.LoadScene/LoadSceneAsync call it). Their Awake/OnEnable run once it returns.
        public static Action<string> SceneBuilder;
        // Every AndroidJavaObject/AndroidJavaClass call, "class.method(args)".
        public static readonly List<string> AndroidLog = new List<string>();
        // Set by Application.Quit().
        public static bool QuitRequested;
        // Every exception a script threw that the engine caught and logged (as Unity logs them and goes on).
        public static readonly List<Exception> Errors = new List<Exception>();
        // Other parts of the stand-in drop their own state here on Reset.
        internal static event Action OnReset;

        // One frame: the clock moves 1/30 s; Start, Update, pending loads, coroutines, Invoke, LateUpdate, OnGUI, end of frame, destroys.
        public static void Step() => Engine.Step();

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) Engine.Step();
        }

        // Runs frames until done() holds, sleeping a little real time between frames so network replies arrive.
        public static bool RunUntil(Func<bool> done, float realSecondsTimeout = 10)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                if (clock.Elapsed.TotalSeconds > realSecondsTimeout) return done();
                Engine.Step();
                Thread.Sleep(1);
            }
            return true;
        }

        // A fresh engine: every object, coroutine, Invoke, pending load, input and clock state is dropped. SceneBuilder is kept.
        public static void Reset()
        {
            Engine.Reset();
            Time.Reset();
            Input.Reset();
            Resources.Reset();
            AssetBundle.Reset();
            EventSystem.Reset();
            Event.current = null;
            SceneManagement.SceneManager.s_ActiveScene = "";
            AndroidLog.Clear();
            Errors.Clear();
            QuitRequested = false;
            OnReset?.Invoke();
        }

        // The app goes to the background (paused) or comes back, told to every script on an active object as the Android
        // player tells it: OnApplicationFocus(false), OnApplicationPause(true); back: OnApplicationPause(false), OnApplicationFocus(true).
        // The host runs no frames while it is paused.
        public static void Pause(bool paused)
        {
            if (paused) Lifecycle.Broadcast("OnApplicationFocus", false);
            Lifecycle.Broadcast("OnApplicationPause", paused);
            if (!paused) Lifecycle.Broadcast("OnApplicationFocus", true);
        }

        // A key held for the next frame (GetKeyDown/GetKey), released the frame after (GetKeyUp).
        public static void PressKey(KeyCode key)
        {
            Input.Frame press = Input.Queued(0), release = Input.Queued(1);
            press.KeysDown.Add(key);
            press.KeysHeld.Add(key);
            release.KeysUp.Add(key);
        }

        // A click on the object: the next frame sees the button go down (GetMouseButtonDown(0), Event MouseDown), the one after sees it go up.
        // The pointer handlers get it now, as the EventSystem sends them: down, up, then click on the object that took the press.
        public static void Tap(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) { Debug.LogWarning($"Tap: '{target?.name}' is not active"); return; }
            Vector2 pos = ScreenPosition(target);
            QueuePointer(pos, pos);

            PointerEventData data = Press(target, pos);
            GameObject clickHandler = HandlerOf<IPointerClickHandler>(target);
            Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
            if (data.pointerPress != null && data.pointerPress == clickHandler)
                Execute<IPointerClickHandler>(data.pointerPress, h => h.OnPointerClick(data));
        }

        // A drag of the object by delta (screen units): down, begin drag, drag, up, drop (on what lies under the end point), end drag.
        // As the graphics raycaster, it neither presses nor drops on an object whose UI graphics are not raycast targets.
        public static void Drag(GameObject target, Vector2 delta)
        {
            if (target == null || !target.activeInHierarchy) { Debug.LogWarning($"Drag: '{target?.name}' is not active"); return; }
            if (!RaycastTarget(target)) { Debug.LogWarning($"Drag: '{target.name}' is not a raycast target"); return; }
            Vector2 from = ScreenPosition(target), to = new Vector2(from.x + delta.x, from.y + delta.y);
            QueuePointer(from, to);

            PointerEventData data = Press(target, from);
            data.eligibleForClick = false;
            GameObject dragged = HandlerOf<IDragHandler>(target);
            data.pointerDrag = dragged;
            if (dragged != null)
            {
                Execute<IBeginDragHandler>(dragged, h => h.OnBeginDrag(data));
                data.dragging = true;
                data.position = to;
                data.delta = delta;
                Execute<IDragHandler>(dragged, h => h.OnDrag(data));
            }
            data.position = to;
            Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
            GameObject under = ObjectUnder(to, dragged ?? target);
            if (under != null) Execute<IDropHandler>(HandlerOf<IDropHandler>(under), h => h.OnDrop(data));
            if (dragged != null)
            {
                Execute<IEndDragHandler>(dragged, h => h.OnEndDrag(data));
                data.dragging = false;
            }
        }

        // ---- helpers ----
        static void QueuePointer(Vector2 from, Vector2 to)
        {
            int n = Input.s_Queue.Count;
            bool drag = from.x != to.x || from.y != to.y;
            Input.Frame down = Input.Queued(n);
            down.Down = down.Held = true; down.Position = from; down.Event = EventType.MouseDown;
            if (drag)
            {
                Input.Frame mid = Input.Queued(n + 1);
                mid.Held = true; mid.Event = EventType.MouseDrag;
                mid.Position = new Vector2((from.x + to.x) / 2, (from.y + to.y) / 2);
                Input.Frame end = Input.Queued(n + 2);
                end.Held = true; end.Event = EventType.MouseDrag; end.Position = to;
            }
            Input.Frame up = Input.Queued(Input.s_Queue.Count);
            up.Up = true; up.Position = to; up.Event = EventType.MouseUp;
        }

        static PointerEventData Press(GameObject target, Vector2 pos)
        {
            EventSystem es = EventSystem.current;
            var data = new PointerEventData(es)
            {
                position = pos, pressPosition = pos, button = PointerEventData.InputButton.Left, clickCount = 1,
                clickTime = Time.unscaledTime, eligibleForClick = true, pointerEnter = target, rawPointerPress = target,
            };
            if (es != null)
            {
                GameObject selectable = SelectableOf(target);
                if (selectable != es.currentSelectedGameObject) es.SetSelectedGameObject(selectable, data);
            }
            GameObject press = HandlerOf<IPointerDownHandler>(target);
            Execute<IPointerDownHandler>(press, h => h.OnPointerDown(data));
            data.pointerPress = press ?? HandlerOf<IPointerClickHandler>(target);
            return data;
        }

        static bool Receives(Component c) =>
            !c.m_Destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled) && c.gameObject.activeInHierarchy;

        // the object itself or its nearest ancestor with an active component that handles T
        static GameObject HandlerOf<T>(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (t.gameObject.m_Components.Any(c => c is T && Receives(c))) return t.gameObject;
            return null;
        }

        static void Execute<T>(GameObject go, Action<T> call)
        {
            if (go == null) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is T h) || !Receives(c)) continue;
                try { call(h); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        // the object itself or its nearest ancestor holding an interactable UnityEngine.UI.Selectable (a press selects it, as in Unity)
        static GameObject SelectableOf(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                foreach (Component c in t.gameObject.m_Components)
                {
                    if (!Receives(c) || !IsSelectable(c.GetType())) continue;
                    var isInteractable = c.GetType().GetMethod("IsInteractable", Type.EmptyTypes);
                    var interactable = c.GetType().GetProperty("interactable");
                    object ok = isInteractable != null ? isInteractable.Invoke(c, null) : interactable?.GetValue(c);
                    if (ok == null || Equals(ok, true)) return t.gameObject;
                }
            return null;
        }
        static bool IsSelectable(Type t)
        {
            for (; t != null; t = t.BaseType) if (t.FullName == "UnityEngine.UI.Selectable") return true;
            return false;
        }

        static Vector2 ScreenPosition(GameObject go)
        {
            Vector3 p = go.transform.position;
            return new Vector2(p.x, p.y);
        }

        // the graphics raycaster sees an object through its UI graphics: one with graphics but none on (enabled, raycastTarget) is not hit
        static bool RaycastTarget(GameObject go)
        {
            var graphics = go.m_Components.OfType<UI.Graphic>().Where(g => !g.m_Destroyed).ToList();
            return graphics.Count == 0 || graphics.Any(g => g.raycastTarget && Receives(g));
        }

        // the last (topmost) active object with a drop handler whose rectangle holds the point, not the dragged one or its children
        static GameObject ObjectUnder(Vector2 point, GameObject dragged)
        {
            GameObject found = null;
            foreach (GameObject go in Engine.LiveRoots().SelectMany(r => r.Walk(false)))
            {
                if (go.transform.IsChildOf(dragged.transform) || !(go.transform is RectTransform rt)) continue;
                if (!go.m_Components.Any(c => c is IDropHandler && Receives(c)) || !RaycastTarget(go)) continue;
                Vector3 pos = rt.position, s = rt.lossyScale;
                Rect r = rt.rect;
                float x0 = pos.x + r.x * s.x, x1 = x0 + r.width * s.x, y0 = pos.y + r.y * s.y, y1 = y0 + r.height * s.y;
                if (point.x >= Math.Min(x0, x1) && point.x <= Math.Max(x0, x1) && point.y >= Math.Min(y0, y1) && point.y <= Math.Max(y0, y1)) found = go;
            }
            return found;
        }
    }
}
