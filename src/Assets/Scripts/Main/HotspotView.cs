/*
 * Draws a hotspot detail panel with Unity's immediate-mode GUILayout: a title bar with close and
 * back buttons, the part's description beside its image, and a bar with one shortcut tile per
 * legend part that has a hotspot. Open and closed state follows the fullscreen toggle registered
 * in the constructor. onGoToFullscreen and onGoToUnfullscreen move hotspotRect on requests
 * carrying this view's id, and onFullscreenRequestComplete ends the resize and closes the hotspot
 * after an Out request. update lays out the shortcut bar while the view is fullscreen, and
 * updateView draws the panel and handles hover and clicks on the shortcuts. Both do their own work
 * before forwarding to child components.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HotspotView : IViewComponent {

	/// <summary>
	/// Sent when registering the toggle and compared with request.id, so only requests for this
	/// view change hotspotRect.
	/// </summary>
	public int rectIdentifier = IdGenerator.gen ();

	public event EventHandler<InputEventArgs> RaiseInputEvent;

	private string SkinIconClose = "legend-toggle-close";
	private string SkinTitle = "popup-title";
	private string SkinImage = "popup-image";
	private string SkinText = "popup-text";
	private string SkinReference = "popup-reference";
	private string SkinContentBackground = "legend-content-background";
	private string SkinTopBackground = "legend-top-background";
	private string SkinBack = "legend-button-back";
	private string SkinTitlePreview = "title-preview";
	private string SkinShortcutCurrent = "market-shortcut-current";
	private string SkinShortcutOther = "market-shortcut-other";
	
	/// <summary>
	/// Shortcut part under the mouse, or null; onTitlePreviewGUI shows its title.
	/// </summary>
	private MyModel.Legend.Part _shortcutOver;
	
	/// <summary>
	/// Name of the loaded texture, so the texture is reloaded only when the displayed part's image
	/// name changes.
	/// </summary>
	private string _currentImgName;
	private Texture _currentImg;
	
	/// <summary>
	/// True from the first fullscreen callback until the request completes; header buttons are
	/// replaced by spacers meanwhile.
	/// </summary>
	private bool _viewSizeChanging;
	private bool _isOpen;
	/// <summary>
	/// Copied from hotspotRect at the end of every onUpdateView, even on frames where nothing is
	/// drawn.
	/// </summary>
	private Rect _lastDrawRect;
	
	private List<IViewComponent> _components;
	
	public HotspotView (MyModel model)
	{
		_viewSizeChanging = false;
		_isOpen = false;
		_currentImgName = string.Empty;
		_currentImg = null;
		_shortcutOver = null;
		_components = new List<IViewComponent>();
		model.display.onToggleFullscreen(this, rectIdentifier,
									 model.display.hotspotRect,
									 model.display.hotspotFullscreenRect,
									 0.5f);
	}
	
	/// <summary>
	/// Returns true only when the view is open and the position lies inside the last drawn rect.
	/// </summary>
	public bool stopParentInput (InputEventArgs.Type inputType, Vector2 screenInputPosition)
	{
		if (!_isOpen || !_lastDrawRect.Contains(screenInputPosition)) {
			return false;
		}
		return true;
	}
	
	public Rect getDrawRect()
	{
		return _lastDrawRect;
	}
		
	/// <summary>
	/// A header row, then a row with the text column on the left and the image column on the right,
	/// each sized to half the panel width.
	/// </summary>
	private void onHotspotGUI (MyModel model, MyView view)
	{	
		GUILayout.BeginArea(model.display.hotspotRect, GUI.skin.GetStyle(SkinContentBackground));	
		drawHotspotHeaderMisc(model, view);
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();	
		drawHotspotText(model);	
		GUILayout.EndVertical();	
		GUILayout.BeginVertical();	
		drawHotspotImage(model);
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}
	
	private void drawHotspotHeaderMisc (MyModel model, MyView view)
	{
		string title = model.hotspot.partDisplayed.label;	
		// For example, a switch height of 32 plus a title top padding of 8 gives 40, so both
		// header buttons are 40 by 40.
		float rectHeight = model.display.legendSwitchRect.height +
		   				  GUI.skin.GetStyle(SkinTitle).padding.top;
		GUILayout.BeginHorizontal(GUI.skin.GetStyle(SkinTopBackground),
								  GUILayout.Height(rectHeight));	
		// GUILayout.Button returns true on the click frame; the view closes first, then every part
		// is unhighlighted.
		if (!_viewSizeChanging && GUILayout.Button(string.Empty,
												   GUI.skin.GetStyle(SkinIconClose),
												   GUILayout.Width(rectHeight),
												   GUILayout.Height(rectHeight))) {
			closeHotspotView(view);
			model.legend.unhighlightPartObject(MyModel.Legend.HighlightMode.All);
		} else if (_viewSizeChanging) {
			// The spacer takes legendSwitchRect.width, not rectHeight, in place of the hidden
			// button.
			GUILayout.Space(model.display.legendSwitchRect.width);
		}
		GUILayout.Label(title, GUI.skin.GetStyle(SkinTitle), GUILayout.ExpandHeight(true));	
		if (!_viewSizeChanging && GUILayout.Button(string.Empty,
												  GUI.skin.GetStyle(SkinBack),
												  GUILayout.Width(rectHeight),
												  GUILayout.Height(rectHeight))) {
			closeHotspotWithLegendView(view);
			model.legend.unhighlightPartObject(MyModel.Legend.HighlightMode.All);
		} else if (_viewSizeChanging) {
			GUILayout.Space(model.display.legendSwitchRect.width);
		}
		GUILayout.EndHorizontal();	
	}
	
	private void drawHotspotImage (MyModel model)
	{
		string imgName = model.hotspot.partDisplayed.refPart.getImageResource(model.param.lang);
		if (imgName != _currentImgName) {
			// A Unity object tests false when it is null or destroyed, so the unload is skipped
			// when no texture is loaded.
			if (_currentImg) {
				model.unload(_currentImg);
			}
			_currentImgName = imgName;
			// If loading returns null, the name stays cached, so the load is not retried until the
			// image name changes.
			_currentImg = model.loadTexture(imgName);
		}
		if (_currentImg) {
			GUILayout.Label(_currentImg, GUI.skin.GetStyle(SkinImage),
							GUILayout.Width(model.display.hotspotRect.width / 2.0f),
							GUILayout.Height(model.display.popupWindowRectBlockSize.y));
		}
	}	
	
	private void drawHotspotText (MyModel model)
	{
		string text = model.hotspot.partDisplayed.refPart.getDescription(model.param.lang);
		GUILayout.Label(text, GUI.skin.GetStyle(SkinText),
						GUILayout.Width(model.display.hotspotRect.width / 2.0f));
	}
		
	private void drawHotspotReference (MyModel.Popup.Window win, MyModel model)
	{
		GUILayout.Label(win.reference, GUI.skin.GetStyle(SkinReference),
						GUILayout.ExpandWidth(true),
						GUILayout.Height(model.display.popupWindowLineBlockSize.y));
	}
	
	private void drawHotspotButton (MyModel.Popup.Window win, MyModel model)
	{		
		// The button is 70% of the line block width, centred between two flexible spaces.
		float buttonWidth = model.display.popupWindowLineBlockSize.x * 0.7f;
		GUILayout.BeginHorizontal(GUILayout.Height(model.display.popupWindowLineBlockSize.y));
		GUILayout.FlexibleSpace();
		if (GUILayout.Button(string.Empty, GUI.skin.GetStyle(win.buttonStyle),
							 GUILayout.Width(buttonWidth), GUILayout.ExpandHeight(true))) {
			// A null link falls back to a fixed address.
			if (win.hlink != null) {
				Application.OpenURL(win.hlink);
			} else {
				Application.OpenURL("http://www.vendor-site.example");
			}
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}
	
	private void updateSwitchControllerGUI (MyModel model, MyView view)
	{	
		// Hit testing in updateTitlePreviewGUI starts at the bar's left edge with no padding, so
		// it matches only while this stays zero.
		float paddingX = 0.0f;
		GUILayout.BeginArea(model.display.hotspotSwitchRect);	
		GUILayout.BeginHorizontal();
		GUILayout.Space(paddingX);
		
		// Tiles follow listParts order and skip parts without a hotspot; updateTitlePreviewGUI
		// walks the same order and widths to find the hovered tile.
		foreach (MyModel.Legend.Part part in model.legend.listParts) {
			if (part.hasHotspot) {
				if (part != model.hotspot.partDisplayed) {
					GUILayout.Label(string.Empty, GUI.skin.GetStyle(SkinShortcutOther),
									GUILayout.Width(model.display.hotspotSwitchSize.x),
									GUILayout.Height(model.display.hotspotSwitchSize.y));

				} else {
					GUILayout.Label(string.Empty, GUI.skin.GetStyle(SkinShortcutCurrent),
									GUILayout.Width(model.display.hotspotSwitchSize.x),
									GUILayout.Height(model.display.hotspotSwitchSize.y));
				}
			}
		}	
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}
	
	private void updateTitlePreviewGUI (MyModel model)
	{	
		Rect shortcutTotalZone = model.display.hotspotSwitchRect;	
		// With the mouse outside the bar, the hover is cleared and clicks are not handled.
		if (!shortcutTotalZone.Contains(Event.current.mousePosition)) {
			_shortcutOver = null;
			return;
		}	
		MyModel.Legend.Part newOne = null;	
		// With the bar at x 10 and tiles 50 wide, the hotspot parts are tested at x 10, 60 and 110
		// in turn.
		Rect shortcutZone =
			new Rect(shortcutTotalZone.x,
					 shortcutTotalZone.y,
					 model.display.hotspotSwitchSize.x,
					 model.display.hotspotSwitchSize.y);		
		foreach (MyModel.Legend.Part part in model.legend.listParts) {
			if (part.hasHotspot) {	
				if (shortcutZone.Contains(Event.current.mousePosition)) {
					newOne = part;
				}
				shortcutZone.x += model.display.hotspotSwitchSize.x;
			}
		}	
		// In effect _shortcutOver always ends up equal to newOne, so newOne is non-null whenever
		// _shortcutOver is below.
		if ((newOne != null &&
			_shortcutOver == null) ||
			(newOne != null &&
			 _shortcutOver != null &&
			 _shortcutOver != newOne)) {
			_shortcutOver = newOne;
		} else if (newOne == null &&
			_shortcutOver != null) {
			_shortcutOver = null;
		}
		// Click...
		if (Event.current.type != EventType.MouseDown) {
			return;
		}

		// A click on another part's tile shows that part and highlights it alone, found by label;
		// a click on the current part only clears the hover.
		if (_shortcutOver != null && _shortcutOver != model.hotspot.partDisplayed) {
			model.hotspot.show(newOne);
			model.legend.highlightPartObject(MyModel.Legend.HighlightMode.OnlyOne,
											 newOne.label);
			_shortcutOver = null;
		} else if (_shortcutOver != null &&
				   _shortcutOver == model.hotspot.partDisplayed) {
			_shortcutOver = null;
		}
	}
	
	private void onTitlePreviewGUI (MyModel model)
	{
		if (_shortcutOver != null) {
			// Double underscores in the title become line breaks.
			string title = _shortcutOver.refPart.getTitle(model.param.lang).Replace("__", "\n");
			GUI.Label(model.display.hotspotSwitchTitleRect, title, GUI.skin.GetStyle(SkinTitlePreview));
		}
	}
	
	public void onUpdateView (MyModel model, MyView view)
	{
		// Drawing needs the view open, no pie menu open, the market data view not fullscreen and a
		// displayed part.
		if (_isOpen && !model.pieMenu.oneIsOpen &&
			!model.display.isComponentFullscreen(view.marketDataView)) {
			if (model.hotspot.partDisplayed != null) {
				onHotspotGUI(model, view);
				updateSwitchControllerGUI(model, view);
				updateTitlePreviewGUI(model);
				onTitlePreviewGUI(model);
			}
		}	
		_lastDrawRect = model.display.hotspotRect;
	}

	private void closeHotspotView (MyView view)
	{
		// Raises a ToggleFullscreen request with this view as sender; nothing happens without a
		// handler.
		if (RaiseInputEvent != null) {
			InputEventArgs args = new InputEventArgs(InputEventArgs.Type.ToggleFullscreen);
			args.senderComponent = this;
			RaiseInputEvent(this, args);
		}
	}

	private void closeHotspotWithLegendView (MyView view)
	{
		if (RaiseInputEvent != null) {
			InputEventArgs args = new InputEventArgs(InputEventArgs.Type.ToggleFullscreen);
			args.senderComponent = this;
			RaiseInputEvent(this, args);
			// A second request with the legend panel as sender also toggles that panel.
			args = new InputEventArgs(InputEventArgs.Type.ToggleFullscreen);
			args.senderComponent = view.legendPannel;
			RaiseInputEvent(this, args);
		}
	}
	
	public void onUpdate (MyModel model)
	{
		if (!_isOpen || (_isOpen && !model.display.isComponentFullscreen(this))) {
			if (!_isOpen) {
				_isOpen = false;
			}
			return;
		}
		// For example, hotspotRect y 100, height 400 and tile height 40 put the bar at y 460,
		// along the panel's bottom edge.
		float shortcutBarPositionY = model.display.hotspotRect.y + model.display.hotspotRect.height - model.display.hotspotSwitchSize.y;
		if ((model.display.hotspotRect.x != model.display.hotspotSwitchRect.x) || (model.display.hotspotRect.y != shortcutBarPositionY)) {
			model.display.hotspotSwitchRect = new Rect(model.display.hotspotRect.x,
											   		   shortcutBarPositionY,
													   model.display.hotspotRect.width,
													   model.display.switcherSize.y);
			// The title preview area sits just below the tile row and is a third of
			// dataBottomRect's height.
			model.display.hotspotSwitchTitleRect = new Rect(model.display.hotspotRect.x,
													  		shortcutBarPositionY + model.display.hotspotSwitchSize.y,
													  		model.display.hotspotRect.width,
													  		model.display.dataBottomRect.height / 3.0f);
		}
	}
	
	public void onGoToFullscreen (MyModel model, MyModel.Display.FullscreenRequest request)
	{
		if (!_viewSizeChanging) {
			_viewSizeChanging = true;
		}
		if (!_isOpen) {
			_isOpen = true;
		}
		// Any request marks the view resizing and open, but only a request with this id moves
		// hotspotRect.
		if (request.id == rectIdentifier) {
			model.display.hotspotRect = request.current;
		}
	}
	
	public void onGoToUnfullscreen (MyModel model, MyModel.Display.FullscreenRequest request)
	{
		if (!_viewSizeChanging) {
			_viewSizeChanging = true;
		}
		if (request.id == rectIdentifier) {
			model.display.hotspotRect = request.current;
		}
	}
	
	/// <summary>
	/// An Out request leaves the view closed and closes the model's hotspot; other modes keep it
	/// open.
	/// </summary>
	public void onFullscreenRequestComplete (MyModel model, MyModel.Display.FullscreenRequest request)
	{
		_viewSizeChanging = false;
		if (request.mode == MyModel.Display.FullscreenRequest.Mode.Out) {
			_isOpen = false;
			model.hotspot.close();
		}
	}
	
	/// <summary>
	/// Own drawing comes first, then children in the order they were added.
	/// </summary>
	public void updateView (MyModel model, MyView view)
	{
		this.onUpdateView(model, view);
		foreach (IViewComponent component in _components) {
			component.updateView(model, view);
		}
	}
	
	public void update (MyModel model)
	{
		this.onUpdate(model);
		foreach (IViewComponent component in _components) {
			component.update(model);
		}
	}
	
	/// <summary>
	/// No duplicate check; remove takes out only the first matching entry.
	/// </summary>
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
}
