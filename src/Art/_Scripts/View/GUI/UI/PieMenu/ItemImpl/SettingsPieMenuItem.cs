/*
 * Menu item with two sliders, for rotation and zoom sensitivity, each shown as a percentage of the
 * scene defaults. A change turns the percentage back into a speed, stores it in model.param.scene,
 * and persists and flushes it through model.settings.
 */
using UnityEngine;

public class SettingsPieMenuItem : PieMenuItem {

  #region constructor
  public SettingsPieMenuItem() {
  }
  #endregion constructor

  #region methods
  override public bool useInternatinalisation() {
    return true;
  }

  override public string getName() {
    return "menu.settings";
  }

  override public void onBuild(MyModel model) {
    PieMenuSliderWidget rotateSpeedWidget = new PieMenuSliderWidget();
    rotateSpeedWidget.setLabel("menu.settings.xSensibility", "rot");
    // Percentage of the default: a rotate speed x of 2 with a default x of 4 shows 50.
    rotateSpeedWidget.setValue(model.param.scene.rotateSpeed.x*100/model.param.scene.defaultRotateSpeed.x);

    PieMenuSliderWidget zoomSpeedWidget = new PieMenuSliderWidget();
    zoomSpeedWidget.setLabel("menu.settings.zSensibility", "zoom");
    zoomSpeedWidget.setValue(model.param.scene.zoomSpeed*100/model.param.scene.defaultZoomSpeed);
    widgetContainer.addWidget(rotateSpeedWidget);
    widgetContainer.addWidget(zoomSpeedWidget);
  }

  override public void onExpandGUI(Rect displayRect, Vector2 widgetSize, MyModel model) {
      // Draws in the large item rectangle rather than displayRect, and widens each widget to that
      // rectangle's width.
      GUILayout.BeginArea(model.display.pieMenuItemLargeRect);
      GUILayout.BeginVertical(GUI.skin.GetStyle("Box"));
      widgetContainer.onGUI(model.display.pieMenuItemLargeRect, new Vector2(model.display.pieMenuItemLargeRect.width, widgetSize.y), true);
      GUILayout.EndVertical();
      GUILayout.EndArea();
  }

  override public bool onUpdate(MyModel model) {
    float value;
    PieMenuSliderWidget modifiedSliderWidget = widgetContainer.getModifiedWidget() as PieMenuSliderWidget;
    if (modifiedSliderWidget != null) {
      value = modifiedSliderWidget.getFloatValue();
      if ( modifiedSliderWidget.getNameValue() == "rot") {
        // Each axis is its default scaled by value/100, so 50 with a default of (4, 2, 6) gives
        // (2, 1, 3).
        model.param.scene.rotateSpeed = new Vector3(value*model.param.scene.defaultRotateSpeed.x/100,value/100*model.param.scene.defaultRotateSpeed.y,value/100*model.param.scene.defaultRotateSpeed.z);
        model.settings.persist(MyModel.Param.Scene.rotateSetting, model.param.scene.rotateSpeed);
        // Flushed on every change, so each slider move writes the setting at once.
        model.settings.flush();
      } else if ( modifiedSliderWidget.getNameValue() == "zoom") {
        model.param.scene.zoomSpeed = value*model.param.scene.defaultZoomSpeed/100;
        model.settings.persist(MyModel.Param.Scene.zoomSetting, model.param.scene.zoomSpeed);
        model.settings.flush();
      }
    }
    return true;
  }
  #endregion methods

}
