// Stand-in of UnityEngine.Input, Event, EventType and KeyCode: the pointer and keys are what the host (EngineHost.Tap/Drag/PressKey) queued for each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        // what one frame sees
        internal sealed class Frame
        {
            internal bool Down, Held, Up;
            internal Vector2 Position;
            internal EventType? Event;
            internal readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>(), KeysHeld = new HashSet<KeyCode>(), KeysUp = new HashSet<KeyCode>();
        }

        internal static readonly Queue<Frame> s_Queue = new Queue<Frame>();
        static Frame s_Current = new Frame();
        static Vector2 s_LastPosition;

        public static bool multiTouchEnabled { get; set; } = true;
        /// <summary>
        /// Only button 0 is modelled, so buttons 1 and 2 always read false here, unlike Unity,
        /// which reports them from the mouse.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && s_Current.Held;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_Current.Down;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_Current.Up;
        public static Vector3 mousePosition => new Vector3(s_Current.Position.x, s_Current.Position.y, 0);
        public static bool GetKey(KeyCode key) => s_Current.KeysHeld.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Current.KeysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Current.KeysUp.Contains(key);
        public static bool anyKey => s_Current.KeysHeld.Count > 0 || s_Current.Held;
        public static bool anyKeyDown => s_Current.KeysDown.Count > 0 || s_Current.Down;

        // frames queued for the coming Steps; the n-th queued frame is created if needed
        internal static Frame Queued(int n)
        {
            var list = new List<Frame>(s_Queue);
            while (list.Count <= n) list.Add(new Frame { Position = list.Count > 0 ? list[list.Count - 1].Position : s_LastPosition });
            s_Queue.Clear();
            foreach (Frame f in list) s_Queue.Enqueue(f);
            return list[n];
        }

        internal static void BeginFrame()
        {
            s_Current = s_Queue.Count > 0 ? s_Queue.Dequeue() : new Frame { Position = s_LastPosition };
            s_LastPosition = s_Current.Position;
        }

        // the mouse event of this frame, in GUI coordinates (y down), or null
        internal static Event FrameEvent()
        {
            if (s_Current.Event == null) return null;
            return new Event { type = s_Current.Event.Value, button = 0, mousePosition = new Vector2(s_Current.Position.x, Screen.height - s_Current.Position.y) };
        }

        internal static void Reset()
        {
            s_Queue.Clear();
            s_Current = new Frame();
            s_LastPosition = new Vector2(0, 0);
        }
    }

    public class Event
    {
        public static Event current { get; set; }
        public EventType type { get; set; }
        public Vector2 mousePosition { get; set; }
        public Vector2 delta { get; set; }
        public int button { get; set; }
        public int clickCount { get; set; }
        public KeyCode keyCode { get; set; }
        public bool isMouse => type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseDrag || type == EventType.MouseMove;
        public void Use() => type = EventType.Used;
    }

    public enum EventType
    {
        MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8,
        Used = 12, Ignore = 11,
        mouseDown = 0, mouseUp = 1, mouseDrag = 3,
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Home = 278, End = 279,
        Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }
}
