/*
 * Panel component in the composite view tree whose own draw, update and fullscreen callbacks do
 * nothing; it never blocks parent input and only passes updateView and update on to the children
 * added through add.
 */
using UnityEngine;
using System.Collections.Generic;

using static M3DP;



public class ImagePannelView : IViewComponent
{	
	/// <summary>
	/// Set to an empty Rect in the constructor and not changed here, so getDrawRect reports an
	/// empty area.
	/// </summary>
	private Rect _lastDrawRect;

	public ImagePannelView (MyModel model)
	{
		_lastDrawRect = new Rect();
		_components = new List<IViewComponent>();
	}

	public bool stopParentInput (InputEventArgs.Type inputType, Vector2 screenInputPosition)
	{
		return false;
	}

	public Rect getDrawRect ()
	{
		return _lastDrawRect;
	}
	

	public void onUpdateView (MyModel model, MyView view)
	{
		
	}

	public void onUpdate (MyModel model)
	{
		
	}

	public void onGoToFullscreen (MyModel model, MyModel.Display.FullscreenRequest request)
	{
		
	}

	public void onGoToUnfullscreen (MyModel model, MyModel.Display.FullscreenRequest request)
	{
		
	}
	
	public void onFullscreenRequestComplete (MyModel model, MyModel.Display.FullscreenRequest request)
	{
		
	}
	
	private List<IViewComponent> _components;
	
	#region COMPOSITE PATTERN

	/// <summary>
	/// Runs its own view step, then each child in the order they were added.
	/// </summary>
	public void updateView (MyModel model, MyView view)
	{
		this.onUpdateView (model, view);

		foreach (IViewComponent comp in _components) {
			comp.updateView(model, view);
		}
	}
	
	public void update (MyModel model)
	{
		this.onUpdate (model);
		
		foreach (IViewComponent comp in _components) {
			comp.update(model);
		}
	}	
	
	public void add (IViewComponent component)
	{
		_components.Add(component);
	}

	public void remove (IViewComponent component)
	{
		_components.Remove(component);
	}

	public void removeAll ()
	{
		_components.Clear();
	}
	
	#endregion COMPOSITE PATTERN
}
