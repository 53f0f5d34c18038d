/*
 * Draws a one-row selection grid of the scene target's switch labels and switches the target when
 * the user picks a different entry. The grid is hidden while the market-data view, legend panel or
 * hotspot view is fullscreen, while a pie menu is open, or when the target has no switches. Input
 * is never blocked for the parent, and child components are drawn after the grid.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SceneSwitchView : IViewComponent
{
	private Rect							_lastDrawRect;
	private List<IViewComponent>			_components;

	public SceneSwitchView(MyModel model)
	{
		_components	= new List<IViewComponent> ();
	}
	
	public bool stopParentInput(InputEventArgs.Type inputType, Vector2 screenInputPosition)
	{
		return false;
	}
	
	public Rect getDrawRect()
	{
		return _lastDrawRect;
	}
	
	public void onUpdateView(MyModel model, MyView view)
	{		
		if(model.display.isComponentFullscreen(view.marketDataView) 
		   || model.display.isComponentFullscreen(view.legendPannel) 
		   || model.display.isComponentFullscreen(view.hotspotView)
		   || model.pieMenu.oneIsOpen
		   || model.scene.target.switchCount == 0)
		{
			return;
		}
		
		// Passing switchCount as the column count puts every label on one row; the grid returns
		// the current index unless another cell is clicked, so switchToIndex runs only on a real
		// change.
		int index = GUI.SelectionGrid(model.display.sceneSwitchButtonRect, model.scene.target.switchIndex, model.scene.target.listSwitchLabel.ToArray(), model.scene.target.switchCount);
		if (index != model.scene.target.switchIndex)
		{
			model.scene.target.switchToIndex(index);
		}
	}

	public void onUpdate(MyModel model)
	{
		
	}	

	public void onGoToFullscreen(MyModel model, MyModel.Display.FullscreenRequest request) {}
	public void onGoToUnfullscreen(MyModel model, MyModel.Display.FullscreenRequest request) {}
	public void onFullscreenRequestComplete(MyModel model, MyModel.Display.FullscreenRequest request) {}

	public void updateView(MyModel model, MyView view)
	{		
		onUpdateView (model, view);
		
		foreach (IViewComponent component in _components)
		{
			component.updateView(model, view);
		}
	}
	
	public void update(MyModel model)
	{
		onUpdate (model);
		foreach (IViewComponent component in _components)
		{
			component.update(model);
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
		_components.Clear ();
	}
}
