/*
 * Draws an empty boxed area over the model's dynamic bottom rectangle and passes view and update
 * calls on to any child components added to it. updateView draws its own box first, then each
 * child in the order they were added. Only after that does it record the rectangle that
 * getDrawRect reports. It never blocks input to its parent and ignores fullscreen notifications.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MarketToolsView : IViewComponent {

	#region attributes
	private Rect _lastDrawRect;
	private List<IViewComponent> _components;
	private string SkinBackground = "market-tools-background";
	#endregion attributes

	public event EventHandler<LogicEventArgs> RaiseLogicEvent;

	#region constructor
	public MarketToolsView(MyModel model) {
		_components = new List<IViewComponent>();
	}
	#endregion constructor
	
	/// <summary>
	/// Always false, so input at any position passes through to the parent.
	/// </summary>
	public bool stopParentInput(InputEventArgs.Type inputType, Vector2 screenInputPosition) {
		return false;
	}
	
	/// <summary>
	/// Returns the rectangle stored by the latest updateView; before the first call it is a
	/// zero-size rectangle.
	/// </summary>
	public Rect getDrawRect() {
		return _lastDrawRect;
	}

	private void updateContent(MyModel model) {

		// With nothing between BeginArea and EndArea, only the Box style background appears on
		// screen.
		GUILayout.BeginArea(model.display.dynBottomRect, GUI.skin.GetStyle("Box"));
		GUILayout.EndArea();
	}

	public void onUpdateView(MyModel model, MyView view) {
		updateContent(model);
	}

	public void updateView(MyModel model, MyView view) {
		onUpdateView(model, view);
		foreach (IViewComponent component in _components) {
			component.updateView(model, view);
		}
		_lastDrawRect = model.display.dynBottomRect;
	}

	public void onUpdate(MyModel model) {

	}

	public void onGoToFullscreen (MyModel model, MyModel.Display.FullscreenRequest request) {}
	public void onGoToUnfullscreen (MyModel model, MyModel.Display.FullscreenRequest request) {}
	public void onFullscreenRequestComplete (MyModel model, MyModel.Display.FullscreenRequest request) {}

	public void update(MyModel model) {
		onUpdate(model);
		foreach (IViewComponent component in _components) {
			component.update(model);
		}
	}

	public void add(IViewComponent component) {
		_components.Add(component);
	}
	public void remove(IViewComponent component) {
		_components.Remove(component);
	}
	public void removeAll() {
		_components.Clear();
	}
}
