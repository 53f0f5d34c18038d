/*
 * Menu item with a mute toggle and a volume slider that write straight to Unity's AudioListener
 * when changed.
 */
using UnityEngine;

public class AudioPieMenuItem : PieMenuItem {

  #region constructor
  public AudioPieMenuItem() {
  }
  #endregion constructor

  #region methods
  override public bool useInternatinalisation() {
    return true;
  }

  override public string getName() {
    return "menu.audio";
  }

  /// <summary>
  /// Each label takes a translation key and a value, and onUpdate tells the widgets apart by those
  /// values.
  /// </summary>
  override public void onBuild(MyModel model) {
    PieMenuToggleWidget muteWidget = new PieMenuToggleWidget();
    muteWidget.setNormalLabel("sound.mute", "mute");
    muteWidget.setToggledLabel("sound.unmute", "unmute");
    PieMenuSliderWidget volumeWidget = new PieMenuSliderWidget();
    volumeWidget.setLabel("sound.volume", "volume");
    widgetContainer.addWidget(muteWidget);
    widgetContainer.addWidget(volumeWidget);
  }

  override public void onExpandGUI(Rect displayRect, Vector2 widgetSize, MyModel model) {

    GUILayout.BeginArea(displayRect);
    GUILayout.BeginVertical(GUI.skin.GetStyle("Box"));
    widgetContainer.onGUI(displayRect, widgetSize, true);
    GUILayout.EndVertical();
    GUILayout.EndArea();
  }

  /// <summary>
  /// The slider value is divided by 100, so 50 sets the volume to 0.5. Any other modified widget is
  /// taken as the toggle: the listener is paused when it reports "unmute" and resumed otherwise.
  /// </summary>
  override public bool onUpdate(MyModel model) {
    PieMenuWidget modifiedWidget = widgetContainer.getModifiedWidget();
    if (modifiedWidget != null) {
      if (modifiedWidget.getNameValue() == "volume") {
        AudioListener.volume = modifiedWidget.getFloatValue()/100;
      } else {
        AudioListener.pause = modifiedWidget.getNameValue() == "unmute";
      }
    }
    return true;
  }

  #endregion methods

}
