/*
 * Draws view-point controls in a boxed area at model.display.animationControllerRect: buttons that
 * step to the next fixed or following view point, and a button that toggles
 * model.scene.control.autoForward. Nothing is drawn while the market data view is fullscreen, a
 * pie menu is open, or there are no view points. stopParentInput reports inputs inside the last
 * drawn rect so the parent does not handle them too.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ControllerView : IViewComponent
{
    /// <summary>
    /// This component's own flag, set false in the constructor and separate from
    /// model.scene.control.autoForward, which the button toggles.
    /// </summary>
    private bool _autoForward;
    Rect _lastDrawRect;

    String SkinAutoRotateX = "auto-rotation-x-icon";
    String SkinAutoRotateY = "auto-rotation-y-icon";

    List<IViewComponent> _components;

    public ControllerView(MyModel model)
    {
        _autoForward = false;
        _components = new List<IViewComponent>();

    }

    public bool stopParentInput(InputEventArgs.Type inputType, Vector2 screenInputPosition)
    {
        if (_lastDrawRect.Contains(screenInputPosition))
        {
            return true;
        }
        return false;
    }

    public Rect getDrawRect()
    {
        return _lastDrawRect;
    }

    /// <summary>
    /// The early return leaves _lastDrawRect unchanged from the previous pass.
    /// </summary>
    public void onUpdateView(MyModel model, MyView view)
    {
        if (model.display.isComponentFullscreen(view.marketDataView) || model.pieMenu.oneIsOpen)
        {
            return;
        }

        int countViewPoints = model.scene.control.fixedViewPointCount + model.scene.control.followingViewPointCount;
        if (countViewPoints > 0)
        {
            // Going to be used by next buttons
            int nextFixedIndex = model.scene.control.fixedViewPointIndex + 1;
            // Wraps to the first view point, e.g. with 3 fixed view points and index 2 the next
            // index is 3, which becomes 0.
            if (nextFixedIndex >= model.scene.control.fixedViewPointCount) nextFixedIndex = 0;

            // Going to be used by next buttons
            int nextFollowingIndex = model.scene.control.followingViewPointIndex + 1;
            if (nextFollowingIndex >= model.scene.control.followingViewPointCount) nextFollowingIndex = 0;

            GUILayout.BeginArea(model.display.animationControllerRect, GUI.skin.GetStyle("Box")); // Draw a control menu
            if (GUILayout.Button("Next fixed"))
            {
                model.scene.control.setViewPoint(Controllable.ViewPointType.Fixed, nextFixedIndex);
            }
            if (GUILayout.Button("Next following"))
            {
                model.scene.control.setViewPoint(Controllable.ViewPointType.Following, nextFollowingIndex);
            }
            // && binds tighter than ||, so only the button matching the current state is drawn; a
            // click on either flips the flag, and switching it off also calls onStopAutoForward.
            if (!model.scene.control.autoForward && GUILayout.Button("AutoForward") ||
                model.scene.control.autoForward && GUILayout.Button("Stop AutoForward"))
            {
                model.scene.control.autoForward = !model.scene.control.autoForward;
                if (!model.scene.control.autoForward)
                {
                    model.scene.control.onStopAutoForward(model.scene);
                }
            }
            GUILayout.EndArea();
        }



        // Set even when there are no view points, so stopParentInput still claims this area.
        _lastDrawRect = model.display.animationControllerRect;
    }

    /// <summary>
    /// Calls onAutoForward each frame only while _autoForward is true.
    /// </summary>
    public void onUpdate(MyModel model)
    {
        if (_autoForward)
        {
            model.scene.control.onAutoForward(model.scene);
        }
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
