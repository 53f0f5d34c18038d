// Stand-in-only (no Unity counterpart): the record of the IMGUI controls drawn in a frame, "the screen".
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
    public static class ScreenRecord
    {
        // One control drawn: kind, rect on screen (after groups, areas and scroll offsets, clipped), content, style.
        public class Control
        {
            public string Kind;      // Button, Label, Box, Texture, Toggle, TextField, Slider, SelectionGrid, ScrollView, Area, Group, Horizontal, Vertical
            public Rect Rect;
            public string Text;
            public string Texture;   // texture name
            public string Style;     // style name
            public bool? On;         // toggle state, selected grid cell, focused text field
            public float? Value;     // slider value, scroll view offset (y)

            public override string ToString()
            {
                var s = new StringBuilder(Kind ?? "?");
                s.Append("  [").Append(N(Rect.x)).Append(' ').Append(N(Rect.y)).Append(' ')
                 .Append(N(Rect.width)).Append(' ').Append(N(Rect.height)).Append(']');
                if (Text != null) s.Append("  \"").Append(Text.Replace("\n", "\\n")).Append('"');
                if (Texture != null) s.Append("  tex=").Append(Texture);
                if (!string.IsNullOrEmpty(Style)) s.Append("  style=").Append(Style);
                if (On.HasValue) s.Append(On.Value ? "  on" : "  off");
                if (Value.HasValue) s.Append("  value=").Append(N(Value.Value));
                return s.ToString();
            }

            static string N(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }
        }

        // The controls of the last complete frame (readable until the next frame ends).
        public static List<Control> LastFrame { get; private set; } = new List<Control>();

        // All controls of the last frame, one a line.
        public static string Dump()
        {
            var s = new StringBuilder();
            foreach (var c in LastFrame) s.AppendLine(c.ToString());
            return s.ToString();
        }

        static List<Control> s_current = new List<Control>();

        internal static void Clear() { s_current = new List<Control>(); }

        internal static Control Add(Control c) { s_current.Add(c); return c; }

        internal static void Finish()
        {
            s_current.RemoveAll(c => c.Kind == null);
            LastFrame = s_current;
            s_current = new List<Control>();
        }
    }
}
