// Stand-in for HtmlBehaviour, the project's customised copy of the HTMLEngine demo component that draws HTML text in a screen rect.
using HTMLEngine;
using UnityEngine;

/// <summary>
/// Draws <see cref="html"/> in its view rect with GUI.Label, one label per laid out line.
/// View rect (GUI coordinates, top-left origin): the content starts at (x + borderX, y + borderY) and
/// wraps within width - 2 * borderX. Scrolling moves y (between minY - height and minY); lines whose top
/// is above minY, or whose bottom is below minY + availableHeight (when set), are not drawn.
/// The layout is redone when html, the content width or the HtEngine font settings change, or when
/// <see cref="changed"/> is set.
/// </summary>
public class HtmlBehaviour : MonoBehaviour
{
    public int x;
    public int y;
    public int width;
    public int minY;
    public int availableHeight;
    public int borderX;
    public int borderY;
    public bool changed;

    string _html = string.Empty;
    HtCompiler _compiler;
    GUIStyle _style;

    public string html
    {
        get { return _html; }
        set { _html = value ?? string.Empty; }
    }

    /// <summary>Height in pixels of the laid out text.</summary>
    public int height
    {
        get { return Compiler.Height; }
    }

    public HtCompiler compiler
    {
        get { return Compiler; }
    }

    public void setViewRect(int x, int y, int width)
    {
        this.x = x;
        this.y = y;
        this.width = width;
    }

    public void setViewRect(int x, int y, int width, int borderX, int borderY)
    {
        setViewRect(x, y, width);
        this.borderX = borderX;
        this.borderY = borderY;
    }

    /// <summary>The compiler of this instance, laid out for the current settings.</summary>
    HtCompiler Compiler
    {
        get
        {
            // A copied component (Instantiate) must not share its original's layout.
            if (_compiler == null || !ReferenceEquals(_compiler.owner, this))
                _compiler = new HtCompiler(this, EnsureLayout);
            EnsureLayout();
            return _compiler;
        }
    }

    int ContentWidth
    {
        get { return width - 2 * borderX; }
    }

    void EnsureLayout()
    {
        int charWidth = HtEngine.CharWidth;
        int lineHeight = HtEngine.LineHeight;
        int maxColumns = ContentWidth > 0 ? ContentWidth / charWidth : int.MaxValue;
        if (maxColumns < 1) maxColumns = 1;
        if (changed || _compiler.NeedsLayout(_html, maxColumns, charWidth, lineHeight))
        {
            changed = false;
            _compiler.Compile(_html, maxColumns, charWidth, lineHeight);
        }
    }

    void OnGUI()
    {
        HtCompiler c = Compiler;
        if (c.LineCount == 0) return;
        if (_style == null) _style = new GUIStyle();

        int lineHeight = c.LineHeight;
        int left = x + borderX;
        int top = y + borderY;
        int contentWidth = ContentWidth > 0 ? ContentWidth : c.CharWidth * 80;
        int bottomLimit = availableHeight > 0 ? minY + availableHeight : int.MaxValue;
        for (int i = 0; i < c.LineCount; i++)
        {
            int lineTop = top + i * lineHeight;
            if (lineTop < minY) continue;
            if (lineTop + lineHeight > bottomLimit || lineTop >= Screen.height) break;
            string text = c.lines[i].text;
            if (text.Length == 0) continue;
            GUI.Label(new Rect(left, lineTop, contentWidth, lineHeight), text, _style);
        }
    }
}
