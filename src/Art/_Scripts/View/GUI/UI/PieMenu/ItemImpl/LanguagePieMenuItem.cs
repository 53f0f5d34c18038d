/*
 * Menu item offering a French and an English button, each added only if the loaded m3dp data has
 * that language. A click sets model.param.lang and relabels the main pie menu.
 */
using UnityEngine;

public class LanguagePieMenuItem : PieMenuItem {

	#region constructor
    public LanguagePieMenuItem(){
	}
	#endregion constructor

	#region methods
    override public bool useInternatinalisation() {
        return true;
    }

    override public string getName() {
        return "menu.language";
    }

    override public void onBuild(MyModel model) {
        if (model.m3dp.m3dp.hasLang("fr")) {
            PieMenuButtonWidget widget = new PieMenuButtonWidget();
            widget.setLabel("lang.french", "fr");
            widgetContainer.addWidget(widget);
        }
        if (model.m3dp.m3dp.hasLang("eng")) {
            PieMenuButtonWidget widget = new PieMenuButtonWidget();
            widget.setLabel("lang.english", "eng");
            widgetContainer.addWidget(widget);
        }
        // Passes the current language to the widgets right after they are created.
        widgetContainer.setLanguage(model.param.lang);
    }

    override public void onExpandGUI(Rect displayRect, Vector2 widgetSize, MyModel model) {
 
        GUILayout.BeginArea(displayRect);
        GUILayout.BeginVertical(GUI.skin.GetStyle("Box"));
        widgetContainer.onGUI(displayRect, widgetSize, true);
        GUILayout.EndVertical();
        GUILayout.EndArea();
    }

    override public bool onUpdate(MyModel model) {
        PieMenuWidget modifiedWidget = widgetContainer.getModifiedWidget();
        if (modifiedWidget != null) {
            // The clicked button's value, "fr" or "eng", becomes the current language; setLanguage
            // on the main menu then passes it to that menu's item widgets.
            model.param.lang = modifiedWidget.getNameValue();
            model.pieMenu.main.setLanguage(model.param.lang);
        }
        return true;
    }

    #endregion methods

}
