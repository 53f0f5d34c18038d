/*
 * Draws animation play, pause and stop buttons with Unity's immediate-mode GUI inside
 * model.display.animationControllerRect, calling model.scene.animations when one is clicked.
 * updateView and update run this component's own hook first and then forward to child components
 * in the order they were added. The controls are hidden while the market data view is fullscreen
 * or a pie menu is open.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AnimationPlayerView : IViewComponent
{
    Rect _lastDrawRect;

    private bool _isPlaying;
    private bool _onPause;

    String SkinPlay = "play-icon";
    String SkinPause = "pause-icon";
    String SkinStop = "stop-icon";

    List<IViewComponent> _components;

    public AnimationPlayerView(MyModel model)
    {
        _components = new List<IViewComponent>();
    }

    /// <summary>
    /// Always false, so parents keep handling input even inside this component's area.
    /// </summary>
    public bool stopParentInput(InputEventArgs.Type inputType, Vector2 screenInputPosition)
    {
        return false;
    }

    public Rect getDrawRect()
    {
        return _lastDrawRect;
    }

    /// <summary>
    /// Which row holds the play/pause/stop toggle depends on animSpeed: above 0 the toggle (playing
    /// at 1.0f) is on top and a second row offers playAnimation(-1.0f); at 0 or below a 1.0f play
    /// button is on top and the toggle, playing at -1.0f, is below.
    /// </summary>
    void updateControlGUI(MyModel model)
    {
        bool isPlaying = model.scene.animations.isAnimationPlaying();
        bool isOnPause = model.scene.animations.isAnimationOnPause();

        GUILayout.BeginArea(model.display.animationControllerRect); // Draw a control menu
        if (model.scene.animations.animSpeed > 0)
        {
            GUILayout.BeginHorizontal();
            // GUILayout.Button both draws and reports a click, so each button sits after its
            // condition in the && to be drawn only in that state. Playing unpaused shows pause and
            // stop, paused shows play and stop, and stopped shows only play; once a button reports
            // a click, the later ones in the chain are not drawn this pass.
            if (isPlaying && !isOnPause && GUILayout.Button("", GUI.skin.GetStyle(SkinPause), GUILayout.Width(model.display.videoControllerSizeRect.width), GUILayout.Height(model.display.videoControllerSizeRect.height)))
            {
                model.scene.animations.pauseAnimation();
            }
            else if ((!isPlaying || isOnPause) && GUILayout.Button("", GUI.skin.GetStyle(SkinPlay), GUILayout.Width(model.display.videoControllerSizeRect.width), GUILayout.Height(model.display.videoControllerSizeRect.height)))
            {
                model.scene.animations.playAnimation(1.0f);
            }
            else if (isPlaying && GUILayout.Button("", GUI.skin.GetStyle(SkinStop), GUILayout.Width(model.display.videoControllerSizeRect.width), GUILayout.Height(model.display.videoControllerSizeRect.height)))
            {
                model.scene.animations.stopAnimation();
            }
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("", GUI.skin.GetStyle(SkinPlay), GUILayout.Width(model.display.videoControllerSizeRect.width), GUILayout.Height(model.display.videoControllerSizeRect.height)))
            {
                model.scene.animations.playAnimation(-1.0f);
            }
            GUILayout.EndHorizontal();
        } 
        else
        {
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("", GUI.skin.GetStyle(SkinPlay), GUILayout.Width(model.display.videoControllerSizeRect.width), GUILayout.Height(model.display.videoControllerSizeRect.height)))
            {
                model.scene.animations.playAnimation(1.0f);
            }
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            if (isPlaying && !isOnPause && GUILayout.Button("", GUI.skin.GetStyle(SkinPause), GUILayout.Width(model.display.videoControllerSizeRect.width), GUILayout.Height(model.display.videoControllerSizeRect.height)))
            {
                model.scene.animations.pauseAnimation();
            }
            else if ((!isPlaying || isOnPause) && GUILayout.Button("", GUI.skin.GetStyle(SkinPlay), GUILayout.Width(model.display.videoControllerSizeRect.width), GUILayout.Height(model.display.videoControllerSizeRect.height)))
            {
                model.scene.animations.playAnimation(-1.0f);
            }
            else if (isPlaying && GUILayout.Button("", GUI.skin.GetStyle(SkinStop), GUILayout.Width(model.display.videoControllerSizeRect.width), GUILayout.Height(model.display.videoControllerSizeRect.height)))
            {
                model.scene.animations.stopAnimation();
            }
            GUILayout.EndHorizontal();
        }
        GUILayout.EndArea();
    }

    public void onUpdateView(MyModel model, MyView view)
    {
        if (!model.display.isComponentFullscreen(view.marketDataView) && !model.pieMenu.oneIsOpen)
        {
            updateControlGUI(model);
        }

        // Recorded even when the controls were skipped, so getDrawRect still reports the
        // controller area.
        _lastDrawRect = model.display.animationControllerRect;
    }

    /// <summary>
    /// No per-frame logic; update still forwards to the children.
    /// </summary>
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

    /// <summary>
    /// Children are kept in a List: the same component can be added twice, and remove drops only
    /// its first occurrence.
    /// </summary>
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
