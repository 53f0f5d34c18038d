/*
 * Draws the search navigation bar with immediate-mode GUI: the keywords, the current frame's place
 * among the result frames, and back, next and close buttons. The bar is drawn only while search
 * tools are on and no lightbox or pie menu is open. stopParentInput tests the rectangle last
 * drawn, so views below lose input only where the bar is on screen. Back and next do not change
 * the frame themselves; they raise a goNextFrame logic event with the chosen frame id once the GUI
 * area is closed. Child components are updated and drawn after the bar.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SearchToolView : IViewComponent
{
	private string							SkinBackground								= "legend-content-background";
	private string							SkinStateLabel								= "search-state-label";
	private string							SkinBackButton								= "search-back-button";
	private string							SkinNextButton								= "search-next-button";
	private string							SkinCloseButton								= "legend-toggle-close";

	private Rect							_lastDrawRect;
	private List<IViewComponent>			_components;

	public event EventHandler<LogicEventArgs> RaiseLogicEvent;

	public SearchToolView(MyModel model)
	{
		_components	= new List<IViewComponent> ();
	}
	
	public bool stopParentInput(InputEventArgs.Type inputType, Vector2 screenInputPosition)
	{
		return _lastDrawRect.Contains(screenInputPosition);
	}
	
	// ids of the frames the results lead to, in result order, as the filter keeps them
	private List<int> getResultFrames(MyModel model)
	{
		List<int> frames = new List<int>();
		foreach (SearchEngine.Result result in model.search.SearchResults)
		{
			// A frame with several results, such as text and images, appears once, at its first
			// result, so back and next step frame by frame in the current sort order.
			if ((model.search.filter == SearchEngine.FilterType.None || model.search.filter == result.filterType)
			    && !frames.Contains(result.frameId))
			{
				frames.Add(result.frameId);
			}
		}
		return frames;
	}
	
	public void onUpdateView(MyModel model, MyView view)
	{
		if (!model.search.displayTools || model.lightbox.isOpen || model.pieMenu.oneIsOpen)
		{
			// An empty rectangle makes stopParentInput let every input through while the bar is
			// hidden.
			_lastDrawRect = new Rect();
			return;
		}

		bool		isLoading		= view.components.Contains(view.loadingView2) || view.components.Contains(view.loadingView);
		List<int>	frames			= getResultFrames(model);
		M3DP.Frame	current			= model.m3dp.getCurrentFrame();
		// When the current frame has no result, index is -1: the label reads "0 / n", back is
		// blocked, and next goes to the first result frame.
		int			index			= current != null ? frames.IndexOf(current.id) : -1;
		int			requestedFrameId	= -1;

		_lastDrawRect = model.display.searchToolRect;
		float buttonSize = _lastDrawRect.height / 3;

		GUILayout.BeginArea(_lastDrawRect, GUI.skin.GetStyle(SkinBackground));
		GUILayout.Label(string.Join(" ", model.search.SearchKeywords.ToArray()), GUI.skin.GetStyle(SkinStateLabel));
		GUILayout.Label((index + 1) + " / " + frames.Count, GUI.skin.GetStyle(SkinStateLabel));

		GUILayout.BeginHorizontal();
		// A click while a loading view is shown is taken by the button but does nothing. Back also
		// needs a result frame before the current one.
		if (GUILayout.Button(string.Empty, GUI.skin.GetStyle(SkinBackButton), GUILayout.Width(buttonSize), GUILayout.Height(buttonSize))
		    && !isLoading && index > 0)
		{
			requestedFrameId = frames[index - 1];
			model.m3dp.goingBack = true;
		}
		if (GUILayout.Button(string.Empty, GUI.skin.GetStyle(SkinNextButton), GUILayout.Width(buttonSize), GUILayout.Height(buttonSize))
		    && !isLoading && index < frames.Count - 1)
		{
			requestedFrameId = frames[index + 1];
			model.m3dp.goingBack = false;
		}
		if (GUILayout.Button(string.Empty, GUI.skin.GetStyle(SkinCloseButton), GUILayout.Width(buttonSize), GUILayout.Height(buttonSize)))
		{
			model.search.displayTools = false;
			model.scene.reloadFrameText(model, view);
		}
		GUILayout.EndHorizontal();
		GUILayout.EndArea();

		// The handler is copied to a local before the null check. At most one frame is requested
		// per draw, and only after EndArea.
		var action = RaiseLogicEvent;
		if (requestedFrameId >= 0 && action != null)
		{
			LogicEventArgs args = new LogicEventArgs(LogicEventArgs.Type.goNextFrame);
			args.frameId = requestedFrameId;
			action(this, args);
		}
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
}
