// Stand-in for Unity 4's Input: set only by the host (player or a test) through the stand-in-only Set*/AddText/PressKey calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        static readonly Queue<bool>[] pending = { new Queue<bool>(), new Queue<bool>(), new Queue<bool>() };
        static Vector3 _mouse;
        static float _scroll;
        static string _chars = "";

        /// Mouse position in pixels, bottom-left origin.
        public static Vector3 mousePosition { get { return _mouse; } }
        public static bool GetMouseButton(int button) { return Ok(button) && held[button]; }
        public static bool GetMouseButtonDown(int button) { return Ok(button) && down[button]; }
        public static bool GetMouseButtonUp(int button) { return Ok(button) && up[button]; }
        /// Stand-in only read-outs for this frame.
        public static float scrollDelta { get { return _scroll; } }
        public static string inputString { get { return _chars; } }
        public static readonly List<string> keysThisFrame = new List<string>();

        // --- host setters (stand-in only)

        /// Bottom-left origin, like Input.mousePosition.
        public static void SetMousePosition(float x, float y) { _mouse = new Vector3(x, y, 0); }
        /// 0 left, 1 right, 2 middle. Takes effect at the next frame; several changes given before one frame
        /// are delivered one per frame, in order (so a press and a release are never lost).
        public static void SetMouseButton(int button, bool isDown)
        {
            if (Ok(button)) pending[button].Enqueue(isDown);
        }
        public static void SetScroll(float delta) { _scroll = delta; }
        public static void AddText(string chars) { _chars += chars ?? ""; }
        public static void PressKey(string keyName) { keysThisFrame.Add(keyName); }

        static bool Ok(int b) { return b >= 0 && b < 3; }

        /// Computes this frame's down/up transitions against the previous frame.
        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                bool prev = held[i];
                while (pending[i].Count > 0)
                {
                    bool v = pending[i].Dequeue();
                    if (v != held[i]) { held[i] = v; break; }
                }
                down[i] = held[i] && !prev;
                up[i] = !held[i] && prev;
            }
        }

        internal static void EndFrame()
        {
            _scroll = 0;
            _chars = "";
            keysThisFrame.Clear();
            for (int i = 0; i < 3; i++) { down[i] = false; up[i] = false; }
        }

        internal static void Reset()
        {
            for (int i = 0; i < 3; i++) { held[i] = down[i] = up[i] = false; pending[i].Clear(); }
            _mouse = Vector3.zero; _scroll = 0; _chars = ""; keysThisFrame.Clear();
        }
    }
}
