/*
 * Menu item for creating, loading and deleting named presets through model.scene.presetManager,
 * with a text field for the new preset's name. Each update also asks the manager to select the
 * preset matching the current target object.
 */
using UnityEngine;

public class CustomPresetPieMenuItem : PieMenuItem {

    #region attributes
    private string _newPresetName;
    #endregion attributes
    #region constructor
    public CustomPresetPieMenuItem() {
        _newPresetName = string.Empty;
    }
    #endregion constructor

    #region methods
    override public bool useInternatinalisation() {
        return true;
    }

    override public string getName() {
        return "menu.custom-preset";
    }

    override public void onBuild(MyModel model) {
        // The name field starts with the manager's default name.
        _newPresetName = model.scene.presetManager.defaultPresetName;
    }

    override public void onExpandGUI(Rect displayRect, Vector2 widgetSize, MyModel model) {

        MyModel.Scene.PresetManager.Preset presetToRemove = null;

        GUILayout.BeginArea(displayRect);
        GUILayout.BeginVertical(GUI.skin.GetStyle("Box"));

        GUILayout.BeginHorizontal();
            _newPresetName = GUILayout.TextField(_newPresetName);
            // The create button is hidden once ten presets exist; after a preset is created, the
            // field returns to the default name.
            if (model.scene.presetManager.selectionList.Count < 10 && GUILayout.Button(Internationalisation.get("menu.custom-preset.create"), GUILayout.ExpandWidth(false) ) ) {
                model.scene.presetManager.createNewPreset(_newPresetName, model);
                _newPresetName = model.scene.presetManager.defaultPresetName;
            }
        GUILayout.EndHorizontal();

        foreach (MyModel.Scene.PresetManager.Preset preset in model.scene.presetManager.selectionList) {
            GUILayout.BeginHorizontal();
                if ( GUILayout.Button(preset.name) ) {
                    model.scene.presetManager.loadPreset(preset, model);
                }
                if ( GUILayout.Button(Internationalisation.get("menu.custom-preset.delete"), GUILayout.ExpandWidth(false)) ) {
                    // Deletion is only recorded here and carried out after the loop, because
                    // removing from selectionList while it is being enumerated would break the
                    // foreach.
                    presetToRemove = preset;
                }
            GUILayout.EndHorizontal();
        }
        GUILayout.EndVertical();
        GUILayout.EndArea();

        if (presetToRemove != null) {
            model.scene.presetManager.removePreset(presetToRemove);
        }
    }

    override public bool onUpdate(MyModel model) {
        // Unity's object test skips this when there is no target or it has been destroyed.
        if (model.scene.objects.target) {
            model.scene.presetManager.selectPresetFromGameObject(model.scene.objects.target);
        }
        return true;
    }
    #endregion methods

}
