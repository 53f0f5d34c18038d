// Stand-in for Unity 4's GUIStyle and GUIStyleState: a named style with backgrounds, margin and padding; text measured with fixed metrics.
using System;

namespace UnityEngine
{
    public class GUIStyleState
    {
        public Texture2D background { get; set; }
    }

    public class GUIStyle
    {
        // The fixed text metrics of the stand-in.
        internal const float CharWidth = 8f, LineHeight = 16f;

        public string name { get; set; } = string.Empty;
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public RectOffset margin { get; set; } = new RectOffset();
        public RectOffset padding { get; set; } = new RectOffset();

        public GUIStyle() { }

        // Height of the content word-wrapped to the width, padding included.
        public float CalcHeight(GUIContent content, float width)
        {
            if (content != null && content.image != null && string.IsNullOrEmpty(content.text))
                return content.image.height + padding.vertical;
            int maxChars = Math.Max(1, (int)Math.Floor((width - padding.horizontal) / CharWidth));
            return WrappedLines(content != null ? content.text : null, maxChars) * LineHeight + padding.vertical;
        }

        // Size of the content without wrapping, padding included.
        internal Vector2 CalcSize(GUIContent content)
        {
            float w = 0, h = LineHeight;
            // When content has both an image and text, only the image is measured here. Unity also
            // sizes the text and places it beside the image by the style's imagePosition.
            if (content != null && content.image != null)
            {
                w = content.image.width; h = content.image.height;
            }
            else if (content != null && !string.IsNullOrEmpty(content.text))
            {
                string[] lines = content.text.Split('\n');
                foreach (string l in lines) w = Math.Max(w, l.Length * CharWidth);
                h = lines.Length * LineHeight;
            }
            return new Vector2(w + padding.horizontal, h + padding.vertical);
        }

        static int WrappedLines(string text, int maxChars)
        {
            if (string.IsNullOrEmpty(text)) return 1;
            int lines = 0;
            foreach (string para in text.Split('\n'))
            {
                lines++;
                int cur = 0;
                foreach (string word in para.Split(' '))
                {
                    int len = word.Length;
                    if (cur > 0 && cur + 1 + len <= maxChars) { cur += 1 + len; continue; }
                    if (cur > 0) { lines++; cur = 0; }
                    while (len > maxChars) { lines++; len -= maxChars; }
                    cur = len;
                }
            }
            return lines;
        }

        internal static string NameOf(GUIStyle s) { return s != null ? s.name : null; }
    }
}
