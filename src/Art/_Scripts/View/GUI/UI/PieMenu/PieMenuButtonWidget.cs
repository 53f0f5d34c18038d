/*
 * Clickable button widget holding a label and a string value that menu items read back after a
 * click.
 */
using UnityEngine;

public class PieMenuButtonWidget : PieMenuWidget {

    #region attributes
    private bool _clicked;
    private string _label;
    private string _value;
    #endregion attributes

    #region accessors
    #endregion accessors

    #region constructor
    public PieMenuButtonWidget() {
        _value = string.Empty;
        _label = string.Empty;
        _clicked = false;

    }
    #endregion constructor

    #region methods
    override public void onGUI(Rect displayRect, Vector2 widgetSize, bool useInternationalisation) {

        string label;

        // The label is passed through Internationalisation.get when translation is requested, and
        // drawn as stored otherwise.
        if (useInternationalisation) {
            label = Internationalisation.get(_label);
        } else {
            label = _label;
        }

        GUILayout.BeginHorizontal(GUILayout.Height(widgetSize.y));
        // Overwritten on every onGUI call, so hasChanged reports a click only until the next GUI
        // pass; onClose also clears it.
        _clicked = GUILayout.Button(label,GUILayout.ExpandWidth(true),GUILayout.ExpandHeight(true));
        GUILayout.EndHorizontal();
    }

    override public bool hasChanged() {
        return _clicked;
    }

    override public string getNameValue() {
        return _value;
    }

    /// <summary>
    /// Buttons carry no number, so this is always 0.
    /// </summary>
    override public float getFloatValue() {
        return 0;
    }

    override public void onClose() {
        _clicked = false;
    }

    public void setLabel(string label, string value) {
        _label = label;
        _value = value;
    }
    #endregion methods

}
