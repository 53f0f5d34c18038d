/*
 * Draws every open popup window in its own GUILayout area. Each window stacks a header with title
 * and close button, then the optional image, text, reference line and link button, shown only
 * where the window has them. A close click is remembered while drawing and applied once all
 * windows are drawn, together with a call to model.legend.stopModeOnlyU. Popups are hidden while a
 * pie menu is open or the market-data view is fullscreen, and input is never blocked for the
 * parent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PopupView : IViewComponent
{	
	private Rect							_lastDrawRect;
	private List<IViewComponent>			_components;

	private string							SkinIconClose								= "popup-close-icon";					//	popup close icon.
	private string							SkinTitle									= "popup-title";						//	popup title.
	private string							SkinImage									= "popup-image";						//	popup image.
	private string							SkinText									= "popup-text";							//	popup text.
	private string							SkinReference								= "popup-reference";					//	popup reference text.
	
	public PopupView(MyModel model)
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
	
	private void onPopupGUI(MyModel model, MyView view)
	{
		// Holds the window whose close button was pressed; if several were, the last one drawn
		// wins and only it closes in this pass.
		MyModel.Popup.Window				closeWin					= null;
		
		foreach(MyModel.Popup.Window	 win in model.popup.findOpenWindow())
		{
			GUILayout.BeginArea(win.displayRect, GUI.skin.GetStyle("Box"));
			GUILayout.BeginVertical();
			
			//	Title.
			if(!drawPopupHeaderMisc(win, model))
			{
				closeWin = win;
			}
			
			//	Image.
			if(win.texture != null)
				drawPopupImage(win, model);
			
			//	Text.
			if(win.text != null)
				drawPopupText(win, model);
			
			//	reference text
			if (win.reference != null)
				drawPopupReference(win, model);
			
			//	Button.
			if(win.buttonStyle != null)
				drawPopupButton(win, model);
			
			GUILayout.EndVertical();
			
			GUILayout.EndArea();
		}	
		
		// Closing after the loop keeps each window's BeginArea and EndArea paired and leaves the
		// window list unchanged while it is being enumerated.
		if(closeWin != null)
		{
			model.legend.stopModeOnlyU();
			model.popup.closeWindow(closeWin.id);
		}
	}

	//	Draw header:
	//	Show the title bar and the close button.
	private bool drawPopupHeaderMisc(MyModel.Popup.Window win, MyModel model)
	{
		GUILayout.BeginHorizontal(GUILayout.Height(model.display.popupWindowLineBlockSize.y));
		
		// The close button is a square as wide as the line height, so the title gets the rest
		// minus a 16-pixel margin; a 400 by 40 line block leaves a 344-wide title.
		float	titleSize	= model.display.popupWindowLineBlockSize.x - model.display.popupWindowLineBlockSize.y - 16;
	
		//	Title.
		if (win.title != null)
		{
			GUILayout.Label(win.title, GUI.skin.GetStyle(SkinTitle), GUILayout.Width(titleSize), GUILayout.ExpandHeight(true));
		}
		
		//	Close button.
		bool	closeRequest = GUILayout.Button("X", GUILayout.Width (model.display.popupWindowLineBlockSize.y), GUILayout.ExpandHeight(true));
		
		GUILayout.EndHorizontal();
		
		// False means the close button was clicked this pass.
		return !closeRequest;
	}
	
	private void drawPopupImage(MyModel.Popup.Window win, MyModel model)
	{
		GUILayout.Label(win.texture, GUI.skin.GetStyle(SkinImage), GUILayout.ExpandWidth(true), GUILayout.Height(model.display.popupWindowRectBlockSize.y));
	}
	
	private void drawPopupText(MyModel.Popup.Window win, MyModel model)
	{
		GUILayout.Label(win.text, GUI.skin.GetStyle(SkinText), GUILayout.ExpandWidth(true), GUILayout.Height(model.display.popupWindowRectBlockSize.y));
	}
	
	private void drawPopupReference(MyModel.Popup.Window win, MyModel model)
	{
		GUILayout.Label(win.reference, GUI.skin.GetStyle(SkinReference), GUILayout.ExpandWidth(true), GUILayout.Height(model.display.popupWindowLineBlockSize.y));
	}

	//	Draw a button on the popup window.
	private void drawPopupButton(MyModel.Popup.Window win, MyModel model)
	{	
		//	Calc size.
		float	buttonSize	= model.display.popupWindowLineBlockSize.x * 0.7f;
		
		// The button is 70 percent of the line width and centred by the flexible spaces on either
		// side.
		GUILayout.BeginHorizontal(GUILayout.Height(model.display.popupWindowLineBlockSize.y));
		GUILayout.FlexibleSpace();
			// The button shows only the window's style, with no text; a click opens win.hlink, or
			// a fixed site address when the window has no link.
			if(GUILayout.Button(string.Empty, GUI.skin.GetStyle(win.buttonStyle), GUILayout.Width(buttonSize), GUILayout.ExpandHeight(true)))
			{
				//	Open website.
				if(win.hlink != null)
				{
					Application.OpenURL (win.hlink);
				}
				else
				{
					Application.OpenURL ("http://www.vendor.example");
				}
			}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}

	public void onUpdateView(MyModel model, MyView view)
	{		
		if (!model.pieMenu.oneIsOpen && !model.display.isComponentFullscreen(view.marketDataView))
		{
			onPopupGUI(model, view);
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
		_components.Remove (component);
	}

	public void removeAll()
	{
		_components.Clear();
	}
}
