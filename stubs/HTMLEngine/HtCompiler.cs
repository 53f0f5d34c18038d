// Stand-in for HTMLEngine.HtCompiler: lays HTML out into fixed-width lines and finds the link under a point.
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace HTMLEngine
{
    /// <summary>
    /// The laid out text of one HtmlBehaviour: tags stripped (br = line break; p, div, li, h1-h6, tr,
    /// ul, ol = start a new line), entities decoded, words wrapped to the content width with a fixed
    /// character width and line height (HtEngine), and each character's &lt;a href&gt; remembered.
    /// Coordinates are relative to the top-left of the content (the behaviour's x + borderX, y + borderY).
    /// </summary>
    public class HtCompiler
    {
        internal sealed class Line
        {
            public string text;
            public string[] hrefs; // href per character, null outside links
        }

        internal readonly object owner;
        internal readonly System.Action ensureLayout;
        internal readonly List<Line> lines = new List<Line>();

        // The parameters of the last layout.
        internal bool laidOut;
        internal string laidHtml;
        internal int laidMaxColumns;
        internal int laidCharWidth;
        internal int laidLineHeight;

        internal HtCompiler(object owner, System.Action ensureLayout)
        {
            this.owner = owner;
            this.ensureLayout = ensureLayout;
        }

        internal int CharWidth { get { return laidCharWidth; } }
        internal int LineHeight { get { return laidLineHeight; } }
        internal int LineCount { get { return lines.Count; } }
        internal int Height { get { return lines.Count * laidLineHeight; } }

        /// <summary>The href of the link laid out under (x, y), content-relative pixels, or null.</summary>
        public string GetLink(int x, int y)
        {
            if (ensureLayout != null) ensureLayout();
            if (x < 0 || y < 0 || laidCharWidth <= 0 || laidLineHeight <= 0) return null;
            int row = y / laidLineHeight;
            int col = x / laidCharWidth;
            if (row >= lines.Count) return null;
            Line line = lines[row];
            if (col >= line.hrefs.Length) return null;
            return line.hrefs[col];
        }

        internal bool NeedsLayout(string html, int maxColumns, int charWidth, int lineHeight)
        {
            return !laidOut || laidHtml != html || laidMaxColumns != maxColumns
                || laidCharWidth != charWidth || laidLineHeight != lineHeight;
        }

        internal void Compile(string html, int maxColumns, int charWidth, int lineHeight)
        {
            laidOut = true;
            laidHtml = html;
            laidMaxColumns = maxColumns;
            laidCharWidth = charWidth;
            laidLineHeight = lineHeight;
            lines.Clear();
            if (maxColumns < 1) maxColumns = 1;

            var builder = new LineBuilder(lines, maxColumns);
            foreach (Item item in Tokenise(html ?? string.Empty))
            {
                if (item.kind == ItemKind.Word) builder.AddWord(item.text, item.hrefs);
                else if (item.kind == ItemKind.Break) builder.Break();
                else builder.SoftBreak();
            }
            builder.SoftBreak();
        }

        // ---- tokenising ----

        enum ItemKind { Word, Break, SoftBreak }

        sealed class Item
        {
            public ItemKind kind;
            public string text;
            public string[] hrefs;
        }

        static readonly HashSet<string> blockTags = new HashSet<string>
        {
            "p", "div", "li", "ul", "ol", "h1", "h2", "h3", "h4", "h5", "h6", "tr", "table", "blockquote", "hr"
        };

        static IEnumerable<Item> Tokenise(string html)
        {
            var items = new List<Item>();
            var wordText = new StringBuilder();
            var wordHrefs = new List<string>();
            var text = new StringBuilder();
            string href = null;

            void FlushWord()
            {
                if (wordText.Length == 0) return;
                items.Add(new Item { kind = ItemKind.Word, text = wordText.ToString(), hrefs = wordHrefs.ToArray() });
                wordText.Clear();
                wordHrefs.Clear();
            }

            void FlushText()
            {
                if (text.Length == 0) return;
                string decoded = WebUtility.HtmlDecode(text.ToString());
                text.Clear();
                foreach (char c in decoded)
                {
                    if (c == ' ' || c == '\t' || c == '\r' || c == '\n')
                    {
                        FlushWord();
                    }
                    else
                    {
                        wordText.Append(c == '\u00A0' ? ' ' : c);
                        wordHrefs.Add(href);
                    }
                }
            }

            int i = 0;
            while (i < html.Length)
            {
                char c = html[i];
                if (c != '<')
                {
                    text.Append(c);
                    i++;
                    continue;
                }
                if (string.CompareOrdinal(html, i, "<!--", 0, 4) == 0)
                {
                    int endComment = html.IndexOf("-->", i + 4, System.StringComparison.Ordinal);
                    i = endComment < 0 ? html.Length : endComment + 3;
                    continue;
                }
                int end = html.IndexOf('>', i + 1);
                if (end < 0)
                {
                    // A lone '<': plain text.
                    text.Append(c);
                    i++;
                    continue;
                }
                string tag = html.Substring(i + 1, end - i - 1).Trim();
                i = end + 1;
                FlushText();

                bool closing = tag.StartsWith("/");
                if (closing) tag = tag.Substring(1).TrimStart();
                int nameEnd = 0;
                while (nameEnd < tag.Length && !char.IsWhiteSpace(tag[nameEnd]) && tag[nameEnd] != '/') nameEnd++;
                string name = tag.Substring(0, nameEnd).ToLowerInvariant();

                if (name == "br")
                {
                    FlushWord();
                    items.Add(new Item { kind = ItemKind.Break });
                }
                else if (blockTags.Contains(name))
                {
                    FlushWord();
                    items.Add(new Item { kind = ItemKind.SoftBreak });
                }
                else if (name == "a")
                {
                    href = closing ? null : Attribute(tag, "href");
                }
                // Any other tag (font, b, i, span, img...) is dropped; its text stays.
            }
            FlushText();
            FlushWord();
            return items;
        }

        static string Attribute(string tag, string attribute)
        {
            string lower = tag.ToLowerInvariant();
            int at = 0;
            while (true)
            {
                at = lower.IndexOf(attribute, at, System.StringComparison.Ordinal);
                if (at < 0) return null;
                bool startsName = at > 0 && char.IsWhiteSpace(lower[at - 1]);
                int p = at + attribute.Length;
                while (p < tag.Length && char.IsWhiteSpace(tag[p])) p++;
                if (!startsName || p >= tag.Length || tag[p] != '=')
                {
                    at += attribute.Length;
                    continue;
                }
                p++;
                while (p < tag.Length && char.IsWhiteSpace(tag[p])) p++;
                if (p >= tag.Length) return string.Empty;
                string value;
                if (tag[p] == '"' || tag[p] == '\'')
                {
                    int close = tag.IndexOf(tag[p], p + 1);
                    value = close < 0 ? tag.Substring(p + 1) : tag.Substring(p + 1, close - p - 1);
                }
                else
                {
                    int q = p;
                    while (q < tag.Length && !char.IsWhiteSpace(tag[q]) && tag[q] != '>') q++;
                    value = tag.Substring(p, q - p);
                }
                return WebUtility.HtmlDecode(value);
            }
        }

        // ---- line wrapping ----

        sealed class LineBuilder
        {
            readonly List<Line> lines;
            readonly int maxColumns;
            readonly StringBuilder text = new StringBuilder();
            readonly List<string> hrefs = new List<string>();

            public LineBuilder(List<Line> lines, int maxColumns)
            {
                this.lines = lines;
                this.maxColumns = maxColumns;
            }

            public void AddWord(string word, string[] wordHrefs)
            {
                int start = 0;
                while (start < word.Length)
                {
                    int remaining = word.Length - start;
                    if (text.Length > 0)
                    {
                        if (text.Length + 1 + remaining <= maxColumns)
                        {
                            // The space belongs to a link when both of its neighbours do.
                            string prev = hrefs[hrefs.Count - 1];
                            text.Append(' ');
                            hrefs.Add(prev != null && prev == wordHrefs[start] ? prev : null);
                        }
                        else
                        {
                            EndLine();
                        }
                    }
                    if (text.Length == 0)
                    {
                        int take = remaining <= maxColumns ? remaining : maxColumns;
                        Append(word, wordHrefs, start, take);
                        start += take;
                        if (start < word.Length) EndLine();
                    }
                    else
                    {
                        Append(word, wordHrefs, start, remaining);
                        start = word.Length;
                    }
                }
            }

            void Append(string word, string[] wordHrefs, int start, int count)
            {
                text.Append(word, start, count);
                for (int k = 0; k < count; k++) hrefs.Add(wordHrefs[start + k]);
            }

            public void Break() { EndLine(); }

            public void SoftBreak()
            {
                if (text.Length > 0) EndLine();
            }

            void EndLine()
            {
                lines.Add(new Line { text = text.ToString(), hrefs = hrefs.ToArray() });
                text.Clear();
                hrefs.Clear();
            }
        }
    }
}
