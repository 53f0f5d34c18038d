/*
 * Menu item holding one button per action of a single category, as built by ActionPieMenuView.
 * Clicking a button marks its action resolved, using a dictionary from button widgets to actions
 * filled through registerAction.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActionPieMenuItem : PieMenuItem {

    #region attributes
    private string _name;
    /// <summary>
    /// Keyed by the widget instance, so each button maps to at most one action.
    /// </summary>
    private Dictionary<PieMenuButtonWidget, Action> _listAction;
    #endregion attributes

    #region accessors
    #endregion accessors

    #region constructor
    public ActionPieMenuItem() {
        _name = string.Empty;
        _listAction = new Dictionary<PieMenuButtonWidget, Action>();
    }
    #endregion constructor

    #region methods
    override public bool useInternatinalisation() {
        return false;
    }

    override public string getName() {
        return _name;
    }
    public void setName(string name) {
        _name = name;
    }

    override public void onBuild(MyModel model) {
    }

    override public void onExpandGUI(Rect displayRect, Vector2 widgetSize, MyModel model) {

        GUILayout.BeginArea(displayRect);
        GUILayout.BeginVertical(GUI.skin.GetStyle("Box"));
        // Passes false, so the widgets are not asked to translate their labels; category and
        // action titles are shown as stored.
        widgetContainer.onGUI(displayRect, widgetSize,false);
        GUILayout.EndVertical();
        GUILayout.EndArea();
    }

    /// <summary>
    /// Every widget in the container is cast to PieMenuButtonWidget, so only buttons may be added
    /// to it. A clicked button with a registered action resolves that action, and a clicked button
    /// without one is only logged. Returns true so PieMenu.update goes on to later items.
    /// </summary>
    override public bool onUpdate(MyModel model) {
        foreach (PieMenuWidget widget in widgetContainer.listWidget) {
            PieMenuButtonWidget buttonWidget = (PieMenuButtonWidget) widget;
            if (buttonWidget.hasChanged() && _listAction.ContainsKey(buttonWidget)) {
                Action currentAction = _listAction[buttonWidget];
                currentAction.setResolved();
            } else if (buttonWidget.hasChanged()) {
                Debug.Log("hasChanged : " + _listAction.ContainsKey(buttonWidget));
            }
        }
        return true;
    }

    /// <summary>
    /// A widget already registered keeps its first action; later calls for it are ignored.
    /// </summary>
    public void registerAction(PieMenuButtonWidget widget, Action action) {
        if ( ! _listAction.ContainsKey(widget)) {
            _listAction.Add(widget, action);
        }
    }
    
    #endregion methods
}//end PieMenuItem
