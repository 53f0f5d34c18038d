// Stand-in for CCText, the Catlike Coding "Text Box" component (3D text wrapped to a width).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A text box measured in font units: every character is CharacterWidth wide and every line
/// LineHeight high. LineCount is the number of lines after wrapping Text (split at '\n') word by
/// word to Width; a Width of 0 or less means no wrapping.
/// </summary>
public class CCText : MonoBehaviour
{
    const float CharacterWidth = 0.5f;
    const float FontLineHeight = 1f;

    public string Text = string.Empty;
    public float Width = 20f;
    public Vector3 Offset;

    public float LineHeight
    {
        get { return FontLineHeight; }
    }

    public int LineCount
    {
        get { return WrapLines(Text, Width).Count; }
    }

    static List<string> WrapLines(string text, float width)
    {
        var lines = new List<string>();
        if (string.IsNullOrEmpty(text)) return lines;
        int maxColumns = width > 0f ? (int)(width / CharacterWidth) : int.MaxValue;
        if (maxColumns < 1) maxColumns = 1;

        foreach (string paragraph in text.Replace("\r\n", "\n").Split('\n'))
        {
            string line = string.Empty;
            foreach (string word in paragraph.Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                string rest = word;
                while (rest.Length > 0)
                {
                    if (line.Length == 0)
                    {
                        int take = rest.Length <= maxColumns ? rest.Length : maxColumns;
                        line = rest.Substring(0, take);
                        rest = rest.Substring(take);
                        if (rest.Length > 0) { lines.Add(line); line = string.Empty; }
                    }
                    else if (line.Length + 1 + rest.Length <= maxColumns)
                    {
                        line += " " + rest;
                        rest = string.Empty;
                    }
                    else
                    {
                        lines.Add(line);
                        line = string.Empty;
                    }
                }
            }
            lines.Add(line);
        }
        return lines;
    }
}
