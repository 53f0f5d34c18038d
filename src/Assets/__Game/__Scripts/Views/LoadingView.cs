/*
 * Draws a centred loading message inside the model's loading area with Unity's immediate-mode
 * GUILayout, and blocks all input while shown. updateView and update run this view's own hook
 * first, then pass the same call to each child added with add, in insertion order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LoadingView : IViewComponent
{
	Rect _lastDrawRect = new Rect ();
	List<IViewComponent>_components;
	public LoadingView(MyModel model)
	{
		_components = new List<IViewComponent>();
	}
		#region IViewComponent implementation

		/// <summary>
		/// Returning true for every input type and position keeps input from reaching the parent.
		/// </summary>
		public bool stopParentInput(InputEventArgs.Type inputType, Vector2 screenInputPosition)
	{
		return true;
	}

	public Rect getDrawRect()
	{
		return _lastDrawRect;
	}

	public void onUpdateView(MyModel model, MyView view)
	{
		// Flexible spaces on both axes centre the label in loadingRect, and each Begin needs its
		// End in reverse order.
		GUILayout.BeginArea (model.display.loadingRect, GUI.skin.GetStyle ("Box"));
		GUILayout.BeginVertical ();
		GUILayout.FlexibleSpace ();
		GUILayout.BeginHorizontal ();
		GUILayout.FlexibleSpace ();
		GUILayout.Label ("Veuillez patientez, chargement en cours.");
		GUILayout.FlexibleSpace ();
		GUILayout.EndHorizontal ();
		GUILayout.FlexibleSpace ();
		GUILayout.EndVertical ();
		GUILayout.EndArea ();
		// The reported rect is coverRect, not the drawn loadingRect. Until the first draw it is an
		// empty Rect.
		_lastDrawRect = model.display.coverRect;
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
