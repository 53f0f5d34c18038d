// Stand-in for Unity 4's GUILayout and GUILayoutOption: single-pass automatic layout (areas, rows, columns, scroll views) with fixed text metrics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUILayoutOption
    {
        internal enum Kind { Width, Height, ExpandWidth, ExpandHeight }
        internal readonly Kind kind;
        internal readonly float value;
        internal GUILayoutOption(Kind kind, float value) { this.kind = kind; this.value = value; }
    }

    public class GUILayout
    {
        const float TextFieldMinWidth = 20 * GUIStyle.CharWidth, ScrollbarWidth = 100f;

        struct Opts
        {
            public float? width, height;
            public bool expandW, expandH;
            public Opts(GUILayoutOption[] options)
            {
                width = height = null; expandW = expandH = false;
                if (options == null) return;
                foreach (GUILayoutOption o in options)
                {
                    if (o == null) continue;
                    switch (o.kind)
                    {
                        case GUILayoutOption.Kind.Width: width = o.value; break;
                        case GUILayoutOption.Kind.Height: height = o.value; break;
                        case GUILayoutOption.Kind.ExpandWidth: expandW = o.value != 0; break;
                        case GUILayoutOption.Kind.ExpandHeight: expandH = o.value != 0; break;
                    }
                }
            }
        }

        // A row or column being filled, in the coordinates of its group / scroll view.
        class Group
        {
            public string kind;               // Root, Area, ScrollView, Horizontal, Vertical
            public bool vertical;
            public float x, y, w, h;          // w/h meaningful when knownW/knownH
            public bool knownW, knownH;
            public RectOffset pad = new RectOffset();
            public float cursor, extent;      // along the main axis / across it
            public ScreenRecord.Control rec;  // its drawn background, if styled
            // scroll views
            public Rect view; public bool viewKnownW, viewKnownH; public int scrollKey;
        }

        static readonly List<Group> s_stack = new List<Group>();
        static Rect s_last = new Rect(0, 0, 1, 1);
        static int s_scrollCount;
        static readonly Dictionary<int, Vector2> s_scrollContent = new Dictionary<int, Vector2>();
        static readonly Dictionary<int, Rect> s_scrollView = new Dictionary<int, Rect>();

        internal static Rect LastRect { get { return s_last; } }

        internal static void Reset()
        {
            s_stack.Clear();
            s_last = new Rect(0, 0, 1, 1);
            s_scrollCount = 0;
        }

        static Group Top
        {
            get
            {
                if (s_stack.Count == 0)
                    s_stack.Add(new Group { kind = "Root", vertical = true, w = Screen.width, h = Screen.height, knownW = true, knownH = true });
                return s_stack[s_stack.Count - 1];
            }
        }

        // Where the next entry of the top group goes and how much room it has (null: unbounded).
        static void Avail(out float x, out float y, out float? aw, out float? ah)
        {
            Group g = Top;
            float ix = g.x + g.pad.left, iy = g.y + g.pad.top;
            float? iw = g.knownW ? g.w - g.pad.horizontal : (float?)null;
            float? ih = g.knownH ? g.h - g.pad.vertical : (float?)null;
            if (g.vertical) { x = ix; y = iy + g.cursor; aw = iw; ah = ih - g.cursor; }
            else { x = ix + g.cursor; y = iy; aw = iw - g.cursor; ah = ih; }
            if (aw < 0) aw = 0;
            if (ah < 0) ah = 0;
        }

        static void Place(Rect r)
        {
            Group g = Top;
            // Entries sit edge to edge because style margins are never added between them, whereas
            // Unity's layout spaces controls by their styles' margins.
            if (g.vertical) { g.cursor += r.height; g.extent = Math.Max(g.extent, r.width); }
            else { g.cursor += r.width; g.extent = Math.Max(g.extent, r.height); }
            s_last = r;
        }

        // The rect of a control: from its options, else from its content (wrapped to a given width).
        static Rect ControlRect(GUIContent content, GUIStyle style, GUILayoutOption[] options, float minWidth)
        {
            var o = new Opts(options);
            float x, y; float? aw, ah;
            Avail(out x, out y, out aw, out ah);
            style = style ?? new GUIStyle();
            Vector2 size = style.CalcSize(content);
            // With ExpandWidth, a control takes all the room left in the group at this point, so
            // later siblings get none. Unity measures every entry first and shares the spare room
            // among the expanding ones.
            float w = o.width ?? (o.expandW && aw.HasValue ? aw.Value : Math.Max(size.x, minWidth));
            float h;
            if (o.height.HasValue) h = o.height.Value;
            else if (o.expandH && ah.HasValue) h = ah.Value;
            else if ((o.width.HasValue || (o.expandW && aw.HasValue)) && content.image == null) h = style.CalcHeight(content, w);
            else h = size.y;
            var r = new Rect(x, y, w, h);
            Place(r);
            return r;
        }

        static void BeginGroup(bool vertical, GUIStyle style, GUILayoutOption[] options)
        {
            var o = new Opts(options);
            float x, y; float? aw, ah;
            Avail(out x, out y, out aw, out ah);
            bool parentVertical = Top.vertical;
            var g = new Group { kind = vertical ? "Vertical" : "Horizontal", vertical = vertical, x = x, y = y };
            if (o.width.HasValue) { g.w = o.width.Value; g.knownW = true; }
            else if ((parentVertical || o.expandW) && aw.HasValue) { g.w = aw.Value; g.knownW = true; }
            if (o.height.HasValue) { g.h = o.height.Value; g.knownH = true; }
            else if (o.expandH && ah.HasValue) { g.h = ah.Value; g.knownH = true; }
            if (style != null)
            {
                g.pad = style.padding ?? new RectOffset();
                g.rec = ScreenRecord.Add(new ScreenRecord.Control { Kind = g.kind, Style = style.name });
            }
            s_stack.Add(g);
        }

        static void EndGroup(string kind)
        {
            int i = s_stack.FindLastIndex(s => s.kind == kind);
            if (i < 0) return;
            while (s_stack.Count > i + 1) Close(s_stack[s_stack.Count - 1]);
            Close(s_stack[i]);
        }

        // Pops a row/column and places it in its parent.
        static void Close(Group g)
        {
            s_stack.Remove(g);
            float cw = (g.vertical ? g.extent : g.cursor) + g.pad.horizontal;
            float ch = (g.vertical ? g.cursor : g.extent) + g.pad.vertical;
            var r = new Rect(g.x, g.y, g.knownW ? Math.Max(g.w, cw) : cw, g.knownH ? g.h : ch);   // at least its content, as in Unity
            if (g.rec != null) GUI.SetRect(g.rec, r);
            if (g.kind == "Horizontal" || g.kind == "Vertical") Place(r);
        }

        // ---- options ----

        public static GUILayoutOption Width(float width) { return new GUILayoutOption(GUILayoutOption.Kind.Width, width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(GUILayoutOption.Kind.Height, height); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(GUILayoutOption.Kind.ExpandWidth, expand ? 1 : 0); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(GUILayoutOption.Kind.ExpandHeight, expand ? 1 : 0); }

        // ---- areas ----

        public static void BeginArea(Rect screenRect) { BeginArea(screenRect, null, null); }
        public static void BeginArea(Rect screenRect, GUIStyle style) { BeginArea(screenRect, null, style); }
        public static void BeginArea(Rect screenRect, string text) { BeginArea(screenRect, text, null); }

        static void BeginArea(Rect rect, string text, GUIStyle style)
        {
            if (style != null || !string.IsNullOrEmpty(text)) GUI.Record("Area", rect, string.IsNullOrEmpty(text) ? null : text, null, style);
            Rect scr = GUI.ToScreen(rect);
            GUI.PushClip(scr, new Vector2(scr.x, scr.y));
            s_stack.Add(new Group
            {
                kind = "Area", vertical = true, w = rect.width, h = rect.height, knownW = true, knownH = true,
                pad = style != null && style.padding != null ? style.padding : new RectOffset()
            });
        }

        public static void EndArea()
        {
            int i = s_stack.FindLastIndex(s => s.kind == "Area");
            if (i < 0) return;
            while (s_stack.Count > i + 1) Close(s_stack[s_stack.Count - 1]);
            s_stack.RemoveAt(i);
            GUI.PopClip();
        }

        // ---- rows and columns ----

        public static void BeginHorizontal(params GUILayoutOption[] options) { BeginGroup(false, null, options); }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { BeginGroup(false, style, options); }
        public static void EndHorizontal() { EndGroup("Horizontal"); }

        public static void BeginVertical(params GUILayoutOption[] options) { BeginGroup(true, null, options); }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { BeginGroup(true, style, options); }
        public static void EndVertical() { EndGroup("Vertical"); }

        // ---- scroll views: they take the room left in their group (or their options); the content scrolls inside ----

        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options)
        {
            // The two alwaysShow flags are ignored, and no scrollbars are laid out or drawn. Unity
            // shows scrollbars by these flags and takes their width out of the content area.
            return BeginScroll(scrollPosition, options);
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options)
        {
            // Both scrollbar styles are ignored, where Unity draws the scrollbars with them.
            return BeginScroll(scrollPosition, options);
        }

        static Vector2 BeginScroll(Vector2 scroll, GUILayoutOption[] options)
        {
            var o = new Opts(options);
            float x, y; float? aw, ah;
            Avail(out x, out y, out aw, out ah);
            float? vw = o.width ?? aw, vh = o.height ?? ah;
            var view = new Rect(x, y, vw ?? 0, vh ?? 0);
            int key = s_scrollCount++;
            // clamp with the content size of the same view in the last frame
            Vector2 content; Rect lastView;
            // Scrolling is clamped to the content size measured in the previous frame, and only
            // while the view's screen rect is unchanged. On a first frame the limit is
            // float.MaxValue, so nothing is clamped. Unity knows the content size in the same
            // frame from its layout pass.
            if (vw.HasValue && vh.HasValue && s_scrollContent.TryGetValue(key, out content)
                && s_scrollView.TryGetValue(key, out lastView) && lastView == GUI.ToScreen(view))
                scroll = GUI.DoScroll(view, scroll, content.x, content.y);
            else if (vw.HasValue && vh.HasValue)
                scroll = GUI.DoScroll(view, scroll, float.MaxValue, float.MaxValue);
            var rec = ScreenRecord.Add(new ScreenRecord.Control { Kind = "ScrollView", Value = scroll.y });
            Rect scr = GUI.ToScreen(view);
            const float big = 1e6f;
            GUI.PushClip(new Rect(scr.x, scr.y, vw ?? big, vh ?? big), new Vector2(scr.x - scroll.x, scr.y - scroll.y));
            s_stack.Add(new Group
            {
                kind = "ScrollView", vertical = true, w = vw ?? 0, knownW = vw.HasValue, rec = rec,
                view = view, viewKnownW = vw.HasValue, viewKnownH = vh.HasValue, scrollKey = key
            });
            return scroll;
        }

        public static void EndScrollView()
        {
            int i = s_stack.FindLastIndex(s => s.kind == "ScrollView");
            if (i < 0) return;
            while (s_stack.Count > i + 1) Close(s_stack[s_stack.Count - 1]);
            Group g = s_stack[i];
            s_stack.RemoveAt(i);
            GUI.PopClip();
            var content = new Vector2(Math.Max(g.extent, g.knownW ? g.w : 0), g.cursor);
            Rect view = g.view;
            if (!g.viewKnownW) view.width = content.x;
            if (!g.viewKnownH) view.height = content.y;
            s_scrollContent[g.scrollKey] = content;
            s_scrollView[g.scrollKey] = GUI.ToScreen(view);
            GUI.SetRect(g.rec, view);
            Place(view);
        }

        // ---- spaces ----

        public static void Space(float pixels)
        {
            float x, y; float? aw, ah;
            Avail(out x, out y, out aw, out ah);
            Place(Top.vertical ? new Rect(x, y, 0, pixels) : new Rect(x, y, pixels, 0));
        }

        // Takes no room (single pass).
        public static void FlexibleSpace() { Space(0); }

        // ---- controls ----

        public static bool Button(string text, params GUILayoutOption[] options) { return Button(text, GUI.skin.GetStyle("button"), options); }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            var content = new GUIContent(text);
            return GUI.DoButton(ControlRect(content, style, options, 0), content, style);
        }

        public static void Label(string text, params GUILayoutOption[] options) { Label(text, GUI.skin.GetStyle("label"), options); }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            var content = new GUIContent(text);
            GUI.Record("Label", ControlRect(content, style, options, 0), content.text, null, style);
        }

        public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options)
        {
            var content = new GUIContent(image);
            GUI.Record("Label", ControlRect(content, style, options, 0), null, image, style);
        }

        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            var content = new GUIContent(text);
            return GUI.DoToggle(ControlRect(content, style, options, 0), value, content, style);
        }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            GUIStyle style = GUI.skin.GetStyle("textfield");
            return GUI.DoTextField(ControlRect(new GUIContent(text), style, options, TextFieldMinWidth), text, style);
        }

        public static float HorizontalScrollbar(float value, float size, float leftValue, float rightValue, GUIStyle style, params GUILayoutOption[] options)
        {
            Rect r = ControlRect(new GUIContent(string.Empty), style, options, ScrollbarWidth);
            return GUI.DoSlider(r, value, size, leftValue, rightValue, style, true);
        }
    }
}
