/*
 * Has the same child-forwarding shell as the first loading view, but its own draw and update hooks
 * are empty. It draws nothing itself and only relays updateView and update to its children in
 * insertion order, while still blocking all input.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LoadingView2 : IViewComponent
{
	Rect _lastDrawRect = new Rect ();
	List<IViewComponent>_components;
	public LoadingView2(MyModel model)
	{
		_components = new List<IViewComponent>();
	}
	/// <summary>
	/// These are public static and not readonly, so any code can reassign them for every instance
	/// at once.
	/// </summary>
	public static string SkinIconLeft = "sh-load-icon-left";
	public static string SkinIconRight = "sh-load-icon-right";
	#region IViewComponent implementation

	public bool stopParentInput(InputEventArgs.Type inputType, Vector2 screenInputPosition)
	{
		return true;
	}

	public Rect getDrawRect()
	{
		// Nothing assigns this after construction, so it is always an empty Rect.
		return _lastDrawRect;
	}

	public void onUpdateView(MyModel model, MyView view)
	{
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

	public void onFullscreenRequestComplete (MyModel model, MyModel.Display.FullscreenRequest request)
	{

	}

	public void updateView (MyModel model, MyView view)
	{
		onUpdateView (model, view);

		foreach (IViewComponent component in _components) {
			component.updateView(model, view);
		}
	}

	public void update (MyModel model)
	{
		onUpdate (model);

		foreach (IViewComponent component in _components) {
			component.update(model);
		}
	}

	public void add (IViewComponent component)
	{
		_components.Add (component);
	}

	public void remove (IViewComponent component)
	{
		_components.Remove (component);
	}

	public void removeAll ()
	{
		_components.Clear ();
	}
	#endregion
}
