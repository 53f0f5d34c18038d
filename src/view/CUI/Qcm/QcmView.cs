/*
 * Draws quiz progress: a "current / total" label and a bar of twelve skin-styled cells. The cells
 * are a start cap, ten middle cells and an end cap, filled according to how far currentIndex has
 * advanced. Nothing is drawn while the quiz has no questions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class QcmView : IViewComponent
{
	private Rect							_lastDrawRect;
	private List<IViewComponent>			_components;

	public QcmView(MyModel model)
	{
		_components = new List<IViewComponent> ();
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
		// This also keeps the divisions below from dividing by zero.
		if (model.qcm.questionCount == 0)
		{
			return;
		}

		// Progress in tenths by integer division; question index 3 of 8 gives 30 / 8 = 3, which
		// stays within 0 to 10 as long as currentIndex does not exceed questionCount.
		int percent = model.qcm.currentIndex*10 / model.qcm.questionCount;

		//	draw question.
		int		curIndex			= model.qcm.currentIndex+1;
		// Shows a 1-based number capped at the total, so index 8 of 8 still reads "8 / 8".
		if(curIndex >= model.qcm.questionCount)
		{
			curIndex = model.qcm.questionCount;
		}

		string curQuestion			= curIndex + " / " + model.qcm.questionCount;

		GUILayout.BeginArea(model.display.qcmDisplayRect, string.Empty);
		GUILayout.BeginVertical();
		
		//	progression...
		GUILayout.BeginHorizontal();
		{
			GUILayout.Label(curQuestion, GUI.skin.GetStyle("qcm-progress-label"), GUILayout.Height(model.display.qcmProgressItemSize.y));
		}
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		{
			// Trace for percent 3 with the quiz unfinished: cell 0 is start-full, cells 1 to 3
			// full, cell 4 transit, cells 5 to 10 empty and cell 11 end-empty; with percent 0,
			// cell 0 is start-empty and cell 1 transit.
			for(int i = 0; i < 12; ++i)
			{
				if(i == 0 && percent > 0)
				{
					GUILayout.Label(string.Empty, GUI.skin.GetStyle("qcm-progress-start-full"));
				}
				else if(i == 0 && i >= percent)
				{
					GUILayout.Label(string.Empty, GUI.skin.GetStyle("qcm-progress-start-empty"));
				}
				else if(i+1 == 12 && (i < percent || model.qcm.finished()))
				{
					GUILayout.Label(string.Empty, GUI.skin.GetStyle("qcm-progress-end-full"));
				}
				else if(i+1 == 12 && i >= percent)
				{
					GUILayout.Label(string.Empty, GUI.skin.GetStyle("qcm-progress-end-empty"));
				}
				else if(i <= percent || (i >= 1 && i == percent && (i+1 == 11)))
				{
					GUILayout.Label(string.Empty, GUI.skin.GetStyle("qcm-progress-full"));
				}
				else if(i == percent+1 && i >= 1 && i+1 <= 11)
				{
					GUILayout.Label(string.Empty, GUI.skin.GetStyle("qcm-progress-transit"));
				}
				else
				{
					GUILayout.Label(string.Empty, GUI.skin.GetStyle("qcm-progress-empty"));
				}
			}
		}
		GUILayout.EndHorizontal();

		GUILayout.EndVertical();
		GUILayout.EndArea();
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
