/*
 * Draws the cover flow's current image once scene loading is done, followed by a centered row of
 * shortcut markers, one per item, with the current item marked differently. Hovering a marker
 * stores its item in _shortcutOver and shows that item's small preview texture; a mouse-down on
 * another item's marker displays it and turns auto-rotation off. onUpdateView runs the steps in
 * order (image, markers, hover and click tracking, then preview), so the preview uses the hover
 * state updated in the same pass.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CoverFlowView : IViewComponent
{
    /// <summary>
    /// Item whose marker is under the mouse, or null; written by updateTitlePreviewGUI and read by
    /// onTitlePreviewGUI.
    /// </summary>
    ImageCoverFlow.Item _shortcutOver;
    Rect _lastDrawRect;

    String SkinShortcutCurrent = "market-shortcut-current";
    String SkinShortcutOther = "market-shortcut-other";
    String SkinTitlePreview = "title-preview";
    List<IViewComponent> _components;

    public CoverFlowView(MyModel model)
    {
        _shortcutOver = null;
        _components = new List<IViewComponent>();
    }

    public bool stopParentInput(InputEventArgs.Type inputType, Vector2 screenInputPosition)
    {
        return false;
    }

    public Rect getDrawRect()
    {
        return _lastDrawRect;
    }

    private void updateControllerGUI(MyModel model, MyView view)
    {
        if (model.coverFlow.coverFlow == null || model.display.isComponentFullscreen(view.marketDataView))
            return;

        // Left space that centers the marker row, e.g. a width of 800, 5 items and a marker width
        // of 40 give (800 - 200) / 2 = 300.
        float padding = (model.display.dynRect.width - model.coverFlow.coverFlow.listItem.Count * model.display.switcherSize.x) / 2;

        GUILayout.BeginArea(model.display.coverFlowSwitchRect);
        GUILayout.BeginHorizontal();
        GUILayout.Space(padding);
        foreach (ImageCoverFlow.Item i in model.coverFlow.coverFlow.listItem)
        {
            if (i.position != model.coverFlow.coverFlow.currentItem.position)
            {
                GUILayout.Label("", GUI.skin.GetStyle(SkinShortcutOther), GUILayout.Width(model.display.switcherSize.x), GUILayout.Height(model.display.switcherSize.y));
            }
            else
            {
                GUILayout.Label("", GUI.skin.GetStyle(SkinShortcutCurrent), GUILayout.Width(model.display.switcherSize.x), GUILayout.Height(model.display.switcherSize.y));
            }
        }
        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }

    private void updateTitlePreviewGUI(MyModel model)
    {
        //// Complete switcher ////
        float padding = (model.display.dynRect.width - model.coverFlow.coverFlow.listItem.Count * model.display.switcherSize.x) / 2;
        // Uses the same padding as updateControllerGUI, so the hit rects below line up with the
        // drawn markers.
        Rect curShortCutRect = model.display.coverFlowSwitchRect;
        ///////////////////////////

        if (!curShortCutRect.Contains(Event.current.mousePosition))
        {
            _shortcutOver = null;
            return;
        }

        ImageCoverFlow.Item tmpItem = null;
        // Walks one marker-sized rect left to right across the row; if several contain the mouse,
        // the last one wins.
        Rect positionRect = new Rect(curShortCutRect.x + padding, curShortCutRect.y, model.display.switcherSize.x, model.display.switcherSize.y);
        foreach (ImageCoverFlow.Item i in model.coverFlow.coverFlow.listItem)
        {
            if (positionRect.Contains(Event.current.mousePosition))
            {
                tmpItem = i;
            }
            positionRect.x += model.display.switcherSize.x;
        }
        if (tmpItem != null)
        {
            if (_shortcutOver == null || (_shortcutOver != null && _shortcutOver != tmpItem))
            {
                _shortcutOver = tmpItem;
            }
        }
        else if (tmpItem == null && _shortcutOver != null)
        {
            _shortcutOver = null;
        }

        // Hover state updates on every event, but only a mouse-down goes on to select an item.
        if (Event.current.type != EventType.MouseDown) return;

        // Clicked ?
        if (_shortcutOver != null && _shortcutOver != model.coverFlow.coverFlow.currentItem)
        {
            // Clicking a marker other than the current item shows that item and stops
            // auto-rotation; clicking the current one only clears the hover.
            model.coverFlow.coverFlow.displayItem(_shortcutOver);
            model.coverFlow.coverFlow.setAutoRotate(false);
            _shortcutOver = null;
        }
        else if (_shortcutOver != null && _shortcutOver == model.coverFlow.coverFlow.currentItem)
        {
            _shortcutOver = null;
        }
    }

    private void onTitlePreviewGUI(MyModel model, MyView view)
    {
        if (_shortcutOver != null)
        {
            Rect titlePreviewRect;
            Texture previewTexture;

            // With dynamicPannel fullscreen the addon thumbnail goes in the horizontal preview
            // rect; otherwise the regular thumbnail goes in the vertical one.
            if (!model.display.isComponentFullscreen(view.dynamicPannel))
            {
                previewTexture = _shortcutOver.minTexture;
                titlePreviewRect = model.display.coverFlowVerticalPreviewRect;
            }
            else
            {
                previewTexture = _shortcutOver.minAddonTexture;
                titlePreviewRect = model.display.coverFlowHorizontalPreviewRect;
            }
            // A missing texture is skipped rather than drawn.
            if (previewTexture)
            {
                GUI.DrawTexture(titlePreviewRect, previewTexture);
            }
        }
    }

    public void onUpdateView(MyModel model, MyView view)
    {
        if (model.scene.loadingDone == false) return;
        Rect pos;

        /* Getting the displayed image */
        Texture i_tex = null;
        // Prefers the addon texture when dynamicPannel is fullscreen and falls back to the regular
        // texture when there is none; without a cover flow or any texture, nothing is drawn, not
        // even the markers.
        if (model.display.isComponentFullscreen(view.dynamicPannel) && model.coverFlow.coverFlow)
        {
            i_tex = model.coverFlow.coverFlow.getCurrentAddonTexture();
        }
        if (i_tex == null && model.coverFlow.coverFlow)
        {
            if ((i_tex = model.coverFlow.coverFlow.getCurrentTexture()) == null)
            {
                return;
            }
        }
        if (i_tex == null) return;
        /*----------------------------*/
		
        /* Compute texture display position */
        float i_scaled_width;
        float i_scaled_height;
        // Landscape textures are stretched to fill dynMiddleHDRect without keeping their aspect;
        // square and portrait ones go to the else branch.
        if (i_tex.width > i_tex.height)
        {

            i_scaled_width = model.display.dynMiddleHDRect.width;
            i_scaled_height = model.display.dynMiddleHDRect.height;
            pos = new Rect(model.display.dynMiddleHDRect.x, model.display.dynMiddleHDRect.y, model.display.dynMiddleHDRect.width, model.display.dynMiddleHDRect.height);
            GUI.DrawTexture(pos, i_tex);
        }
        else
        {
            // Height is capped at both the rect height and the texture height, so textures are
            // never scaled up, and width follows the aspect. E.g. a 300x500 texture in a 600x400
            // rect gives height 400 and width 240, placed at x + 180.
            i_scaled_height = model.display.dynTopRect.height > i_tex.height ? i_tex.height : model.display.dynTopRect.height;
            float scale = (float)(i_tex.width) / i_tex.height;
            i_scaled_width = scale * i_scaled_height;

            float posX = model.display.dynTopRect.x + (model.display.dynTopRect.width / 2 - i_scaled_width / 2);
            float posY = model.display.dynTopRect.y + (model.display.dynTopRect.height / 2 - i_scaled_height / 2);

            //Resize if needed
            if (i_scaled_width > model.display.dynTopRect.width)
            {
                // If the width still overflows, width fits the rect and height follows,
                // left-aligned and centered vertically: a 400x400 texture in a 200x400 rect
                // becomes 200x200 at y + 100.
                i_scaled_width = model.display.dynTopRect.width;
                scale = (float)(i_tex.height) / i_tex.width;
                i_scaled_height = scale * i_scaled_width;

                posX = model.display.dynTopRect.x;
                posY = model.display.dynTopRect.y + (model.display.dynTopRect.height / 2 - i_scaled_height / 2);
            }

            pos = new Rect(posX, posY, i_scaled_width, i_scaled_height);
            GUI.DrawTexture(pos, i_tex);
        }
        /*------------------------------*/
        updateControllerGUI(model, view);
        // Reached only after a texture was found, which needs model.coverFlow.coverFlow set, so
        // the helpers can use it.
        updateTitlePreviewGUI(model);
        onTitlePreviewGUI(model, view);
    }

    public void onUpdate(MyModel model)
    {

    }

    public void onGoToFullscreen(MyModel model, MyModel.Display.FullscreenRequest request)
    {

    }

    public void onGoToUnfullscreen(MyModel model, MyModel.Display.FullscreenRequest request)
    {

    }

    public void onFullscreenRequestComplete(MyModel model, MyModel.Display.FullscreenRequest request)
    {

    }

    public void updateView(MyModel model, MyView view)
    {
        onUpdateView(model, view);
        foreach (IViewComponent c in _components)
        {
            c.updateView(model, view);
        }
    }

    public void update(MyModel model)
    {
        onUpdate(model);
        foreach (IViewComponent c in _components)
        {
            c.update(model);
        }
    }

    public void add(IViewComponent component)
    {
        _components.Add(component);
    }

    public void remove(IViewComponent component)
    {
        _components.Remove(component);
    }

    public void removeAll()
    {
        _components.Clear();
    }
}
