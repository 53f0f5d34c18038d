// Stand-in for Unity 4's GUI (immediate-mode controls), with the frame state shared by GUILayout: groups, clipping, hot control, the screen record.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUI
    {
        static GUISkin s_skin, s_defaultSkin;

        public static GUISkin skin
        {
            get
            {
                if (s_skin != null) return s_skin;
                if (s_defaultSkin == null) s_defaultSkin = new GUISkin { name = "default" };
                return s_defaultSkin;
            }
            set { s_skin = value; }
        }

        /// <summary>
        /// Only stored and reset in this class; Unity uses depth to order OnGUI across scripts,
        /// drawing lower depth on top and giving it input first.
        /// </summary>
        public static int depth { get; set; }

        // ---- frame, called by Host.Step around the OnGUI pass ----

        static EventType s_frameType;
        static bool s_textFieldTook;

        /// <summary>
        /// Each frame builds one event and makes one OnGUI pass with it, whereas Unity calls OnGUI
        /// for a Layout and a Repaint event every frame as well as for each input event.
        /// </summary>
        internal static void HostBeginFrame()
        {
            ScreenRecord.Clear();
            Event.HostBuild();
            s_frameType = Event.current.type;
            s_textFieldTook = false;
            HostBeginBehaviour();
        }

        // Optional, before each behaviour's OnGUI: what Unity resets at every OnGUI call.
        internal static void HostBeginBehaviour()
        {
            s_skin = null;
            s_clips.Clear();
            GUILayout.Reset();
            GUIUtility.ResetControls();
        }

        // For Host.Reset: forgets the pressed control, the focus, pending events and the record.
        internal static void HostReset()
        {
            HostBeginBehaviour();
            GUIUtility.ClearHot();
            GUIUtility.ClearKeyboard();
            Event.HostReset();
            ScreenRecord.Clear();
            ScreenRecord.Finish();
            depth = 0;
        }

        internal static void HostEndFrame()
        {
            if (s_frameType == EventType.MouseUp) GUIUtility.ClearHot();
            if (s_frameType == EventType.MouseDown && !s_textFieldTook) GUIUtility.ClearKeyboard();
            ScreenRecord.Finish();
            s_clips.Clear();
            GUILayout.Reset();
        }

        // ---- clipping: the origin and visible rect (both on screen) of the current group / scroll view ----

        struct Clip { public Vector2 offset; public Rect rect; }
        static readonly List<Clip> s_clips = new List<Clip>();

        internal static Vector2 Offset { get { return s_clips.Count > 0 ? s_clips[s_clips.Count - 1].offset : Vector2.zero; } }

        internal static Rect ClipRect
        {
            get { return s_clips.Count > 0 ? s_clips[s_clips.Count - 1].rect : new Rect(0, 0, Screen.width, Screen.height); }
        }

        internal static void PushClip(Rect screenRect, Vector2 offset)
        {
            s_clips.Add(new Clip { offset = offset, rect = Intersect(ClipRect, screenRect) });
        }

        internal static void PopClip() { if (s_clips.Count > 0) s_clips.RemoveAt(s_clips.Count - 1); }

        internal static Rect ToScreen(Rect local) { Vector2 o = Offset; return new Rect(local.x + o.x, local.y + o.y, local.width, local.height); }

        static Rect Intersect(Rect a, Rect b)
        {
            float x1 = Math.Max(a.x, b.x), y1 = Math.Max(a.y, b.y);
            float x2 = Math.Min(a.x + a.width, b.x + b.width), y2 = Math.Min(a.y + a.height, b.y + b.height);
            return new Rect(x1, y1, x2 - x1, y2 - y1);
        }

        // Mouse of the current event inside a local rect and inside the visible area.
        internal static bool MouseIn(Rect local)
        {
            Event e = Event.current;
            return local.Contains(e.mousePosition) && ClipRect.Contains(e.screenMouse);
        }

        // ---- the record ----

        internal static ScreenRecord.Control Record(string kind, Rect local, string text, Texture tex, GUIStyle style)
        {
            var c = new ScreenRecord.Control { Kind = kind, Text = text, Texture = tex != null ? tex.name : null, Style = GUIStyle.NameOf(style) };
            return SetRect(c, local) ? ScreenRecord.Add(c) : null;
        }

        // Sets the record's rect (screen, clipped); false (and the record dropped) when nothing of it is visible.
        internal static bool SetRect(ScreenRecord.Control c, Rect local)
        {
            Rect r = Intersect(ClipRect, ToScreen(local));
            if (r.width < 0 || r.height < 0) { c.Kind = null; return false; }
            c.Rect = r;
            return true;
        }

        // ---- control behaviour ----

        // A press and release inside the rect: true on the release.
        internal static bool DoButtonLogic(Rect local)
        {
            Event e = Event.current;
            Rect scr = ToScreen(local);
            GUIUtility.NextControl();
            if (e.type == EventType.MouseDown && MouseIn(local)) { GUIUtility.SetHot(scr); e.Use(); }
            else if (e.type == EventType.MouseUp && GUIUtility.IsHot(scr))
            {
                GUIUtility.ClearHot();
                e.Use();
                return MouseIn(local);
            }
            return false;
        }

        internal static bool DoButton(Rect local, GUIContent content, GUIStyle style)
        {
            Record("Button", local, content.text, content.image, style);
            return DoButtonLogic(local);
        }

        internal static bool DoToggle(Rect local, bool value, GUIContent content, GUIStyle style)
        {
            if (DoButtonLogic(local)) value = !value;
            ScreenRecord.Control c = Record("Toggle", local, content.text, content.image, style);
            if (c != null) c.On = value;
            return value;
        }

        // A scrollbar/slider: a press or drag sets the value from the mouse position along it.
        internal static float DoSlider(Rect local, float value, float size, float start, float end, GUIStyle style, bool horizontal)
        {
            Event e = Event.current;
            Rect scr = ToScreen(local);
            GUIUtility.NextControl();
            bool set = false;
            if (e.type == EventType.MouseDown && MouseIn(local)) { GUIUtility.SetHot(scr); set = true; }
            else if (e.type == EventType.MouseDrag && GUIUtility.IsHot(scr)) set = true;
            else if (e.type == EventType.MouseUp && GUIUtility.IsHot(scr)) { GUIUtility.ClearHot(); set = true; }
            if (set)
            {
                Vector2 m = e.mousePosition;
                float t = horizontal ? (local.width > 0 ? (m.x - local.x) / local.width : 0)
                                     : (local.height > 0 ? (m.y - local.y) / local.height : 0);
                t = Math.Max(0f, Math.Min(1f, t));
                float span = end - start;
                float range = span - (span >= 0 ? size : -size);
                value = start + t * range;
                e.Use();
            }
            ScreenRecord.Control c = Record("Slider", local, null, null, style);
            if (c != null) c.Value = value;
            return value;
        }

        // A click focuses it; while focused, the characters typed are appended and Backspace removes one.
        internal static string DoTextField(Rect local, string text, GUIStyle style)
        {
            Event e = Event.current;
            Rect scr = ToScreen(local);
            text = text ?? string.Empty;
            if (e.type == EventType.MouseDown && MouseIn(local))
            {
                GUIUtility.SetKeyboard(scr);
                s_textFieldTook = true;
                e.Use();
            }
            else if (e.type == EventType.KeyDown && GUIUtility.IsKeyboard(scr))
            {
                // Edits happen only at the end of the text, with no caret or selection, unlike
                // Unity's TextField, which inserts and deletes at the caret and handles the arrow
                // keys.
                bool backInText = false;
                foreach (char ch in e.typed)
                {
                    if (ch == '\b') { backInText = true; if (text.Length > 0) text = text.Substring(0, text.Length - 1); }
                    else if (ch >= ' ') text += ch;
                }
                if (!backInText)
                    foreach (string k in e.keys)
                        if (k == "Backspace" && text.Length > 0) text = text.Substring(0, text.Length - 1);
                e.Use();
            }
            ScreenRecord.Control c = Record("TextField", local, text, null, style);
            if (c != null) c.On = GUIUtility.IsKeyboard(scr);
            return text;
        }

        // Clamps a scroll position to the content, and takes the wheel when the mouse is over the view.
        internal static Vector2 DoScroll(Rect local, Vector2 scroll, float contentW, float contentH)
        {
            Event e = Event.current;
            if (e.type == EventType.ScrollWheel && MouseIn(local))
            {
                scroll = scroll + e.delta * 20f;
                e.Use();
            }
            scroll.x = Math.Max(0f, Math.Min(scroll.x, Math.Max(0f, contentW - local.width)));
            scroll.y = Math.Max(0f, Math.Min(scroll.y, Math.Max(0f, contentH - local.height)));
            return scroll;
        }

        // ---- the Unity API ----

        public static void BeginGroup(Rect position) { BeginGroup(position, null); }

        public static void BeginGroup(Rect position, GUIStyle style)
        {
            if (style != null) Record("Group", position, null, null, style);
            Rect scr = ToScreen(position);
            PushClip(scr, new Vector2(scr.x, scr.y));
        }

        public static void EndGroup() { PopClip(); }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar)
        {
            // The two scrollbar styles are ignored, and no scrollbars are recorded or can be
            // dragged; Unity draws them when the content is larger than the view, and they take
            // room from it.
            scrollPosition = DoScroll(position, scrollPosition, viewRect.width, viewRect.height);
            ScreenRecord.Control c = Record("ScrollView", position, null, null, null);
            if (c != null) c.Value = scrollPosition.y;
            Rect scr = ToScreen(position);
            PushClip(scr, new Vector2(scr.x - scrollPosition.x - viewRect.x, scr.y - scrollPosition.y - viewRect.y));
            return scrollPosition;
        }

        public static void EndScrollView() { PopClip(); }

        public static void Box(Rect position, string text) { Box(position, text, skin.GetStyle("box")); }

        public static void Box(Rect position, string text, GUIStyle style) { Record("Box", position, text, null, style); }

        public static bool Button(Rect position, Texture image) { return DoButton(position, new GUIContent(image), skin.GetStyle("button")); }

        public static bool Button(Rect position, string text) { return DoButton(position, new GUIContent(text), skin.GetStyle("button")); }

        public static bool Button(Rect position, string text, GUIStyle style) { return DoButton(position, new GUIContent(text), style); }

        public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill, true); }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
        {
            // scaleMode and alphaBlend are ignored and the record always covers the whole rect,
            // whereas Unity's ScaleToFit and ScaleAndCrop keep the texture's aspect ratio.
            if (image != null) Record("Texture", position, null, image, null);
        }

        public static void Label(Rect position, string text, GUIStyle style) { Record("Label", position, text, null, style); }

        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
        {
            int n = texts != null ? texts.Length : 0;
            if (n == 0) return selected;
            int cols = Math.Max(1, Math.Min(xCount, n));
            int rows = (n + cols - 1) / cols;
            float w = position.width / cols, h = position.height / rows;
            GUIStyle style = skin.GetStyle("button");
            var cells = new Rect[n];
            for (int i = 0; i < n; i++)
            {
                cells[i] = new Rect(position.x + (i % cols) * w, position.y + (i / cols) * h, w, h);
                if (DoButtonLogic(cells[i])) selected = i;
            }
            for (int i = 0; i < n; i++)
            {
                ScreenRecord.Control c = Record("SelectionGrid", cells[i], texts[i], null, style);
                if (c != null) c.On = i == selected;
            }
            return selected;
        }
    }
}
