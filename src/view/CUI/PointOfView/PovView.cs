/*
 * Draws a point-of-view panel: a reset button that restores the scene target's starting view and a
 * column of buttons for fixed points of view numbered 1 to 5. The panel is skipped while the
 * market-data view is fullscreen or any pie menu is open. It never blocks input to its parent and
 * draws child components after itself.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PovView : IViewComponent
{
	private Rect							_lastDrawRect;
	private List<IViewComponent>			_components;

	public PovView(MyModel model)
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
	
	private void onPointOfViewGUI(MyModel model, MyView view)
	{
		if (GUI.Button(model.display.povResetButtonRect, string.Empty))
		{
			model.scene.target.applyStartPointOfView();
		}
		
		Rect		buttonRect		= model.display.povListFirstButtonRect;
		MyPointOfView	mpov;
		// Slots 1 to 5 are tried in turn; a missing point of view draws no button but still moves
		// buttonRect, so each index keeps a fixed position.
		for(int i = 1; i < 6; ++i)
		{
			mpov = model.scene.objects.findPointOfView(MyPointOfView.Type.Fixe, i);
			if (mpov != null && GUI.Button(buttonRect, string.Empty))
			{
				model.scene.target.apply(mpov);
			}
			
			// Each next slot sits one button height plus padding higher; with y 500, padding 10
			// and height 40 the next slot is at 450.
			buttonRect.y -= model.display.povListButtonPadding.y + model.display.povButtonSize.y;
		}
	}

	public void onUpdateView(MyModel model, MyView view)
	{		
		if (false == model.display.isComponentFullscreen(view.marketDataView) 
		    && false == model.pieMenu.oneIsOpen)
		{
			onPointOfViewGUI(model, view);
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
