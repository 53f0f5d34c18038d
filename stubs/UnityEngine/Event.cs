// Stand-in for Unity 4's Event and EventType: the one GUI event of a frame, built from that frame's input.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum EventType
    {
        MouseDown = 0, MouseUp = 1, MouseDrag = 3, KeyDown = 4, ScrollWheel = 6, Repaint = 7, Used = 12
    }

    public class Event
    {
        static Event s_current = new Event();
        static readonly Queue<Event> s_pending = new Queue<Event>();
        static Vector2 s_lastMouse;

        public static Event current { get { return s_current; } }

        public EventType type { get; set; } = EventType.Repaint;
        public Vector2 delta { get; set; }      // wheel: y > 0 scrolls content down

        // Mouse in GUI coordinates (top-left origin) of the current group / scroll view.
        public Vector2 mousePosition { get { return screenMouse - GUI.Offset; } }

        internal Vector2 screenMouse;
        internal string typed = string.Empty;   // all characters typed in the frame
        internal List<string> keys = new List<string>();

        public void Use() { type = EventType.Used; }

        // Build Event.current from this frame's input; events that coincide are queued for the next frames.
        internal static void HostBuild()
        {
            Vector3 mp = Input.mousePosition;
            var mouse = new Vector2(mp.x, Screen.height - mp.y);
            for (int b = 0; b < 3; b++)
                if (Input.GetMouseButtonDown(b)) Enqueue(new Event { type = EventType.MouseDown, screenMouse = mouse });
            if (s_pending.Count == 0 && mouse != s_lastMouse)
                for (int b = 0; b < 3; b++)
                    if (Input.GetMouseButton(b) && !Input.GetMouseButtonDown(b))
                    {
                        Enqueue(new Event { type = EventType.MouseDrag, screenMouse = mouse, delta = mouse - s_lastMouse });
                        break;
                    }
            for (int b = 0; b < 3; b++)
                if (Input.GetMouseButtonUp(b)) Enqueue(new Event { type = EventType.MouseUp, screenMouse = mouse });
            if (Input.scrollDelta != 0)
                Enqueue(new Event { type = EventType.ScrollWheel, screenMouse = mouse, delta = new Vector2(0, Input.scrollDelta) });
            string typed = Input.inputString ?? string.Empty;
            List<string> keys = Input.keysThisFrame;
            if (typed.Length > 0 || (keys != null && keys.Count > 0))
                Enqueue(new Event
                {
                    type = EventType.KeyDown, screenMouse = mouse, typed = typed,
                    keys = keys != null ? new List<string>(keys) : new List<string>()
                });
            s_lastMouse = mouse;
            s_current = s_pending.Count > 0 ? s_pending.Dequeue() : new Event { type = EventType.Repaint, screenMouse = mouse };
        }

        internal static void HostReset() { s_pending.Clear(); s_current = new Event(); s_lastMouse = Vector2.zero; }

        static void Enqueue(Event e) { if (s_pending.Count < 32) s_pending.Enqueue(e); }
    }
}
