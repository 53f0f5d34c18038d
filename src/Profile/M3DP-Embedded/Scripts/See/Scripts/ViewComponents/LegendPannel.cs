/*
 * Legend panel listing the model's parts with per-part visibility, highlight and hotspot buttons,
 * laid out with GUILayout inside legendRect. When collapsed it shows only a toggle button.
 * Toggling raises ToggleFullscreen, and the display animates legendRect or legendButtonRect
 * through onGoToFullscreen and onGoToUnfullscreen until onFullscreenRequestComplete. onUpdate
 * decides whether to show the top and bottom scroll chip spacers from the scroll offset and the
 * heights measured during the previous draw, so the chips lag one frame. Dragging inside the panel
 * scrolls it.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using static M3DP;



public class LegendPannel : IViewComponent
{
	/// <summary>
	/// True only when the legend has more parts than the configured maximum item count.
	/// </summary>
	private bool _displayChips;
	private Vector2 _scroll;

	private bool _displayUpChip;
	private bool _displayDownChip;

	private Rect _lastDrawRect;

	/// <summary>
	/// Scroll view rect and summed row height from the last non-layout draw; onUpdate compares them
	/// to decide whether the down chip is shown.
	/// </summary>
	private Rect _lastScrollViewRect;
	private float _lastItemDisplayHeight;

	/// <summary>
	/// True while a resize animation runs; the close toggle is then replaced by equal space.
	/// </summary>
	private bool _viewSizeChanging;
	private bool _isOpen;

	private List<IViewComponent> _components;

	private string SkinBackground = "legend-background";
	private string SkinTitle = "legend-title";
	private string SkinItem = "legend-item";
	private string SkinItemHighlight = "legend-item-highlight";
	private string SkinSwitchOn = "legend-switch-visible-on";
	private string SkinSwitchOff = "legend-switch-visible-off";
	private string SkinHighlightOn = "legend-switch-highlight-on";
	private string SkinHighlightOff = "legend-switch-highlight-off";	
	private string SkinInfoOn = "legend-switch-info-on";
	private string SkinInfoOff = "legend-switch-info-off";
	private string SkinScrollbarHorizontal = "legend-scrollbar-horizontal";
	private string SkinScrollbarVertical = "legend-scrollbar-vertical";
	private string SkinAutoRotateX = "auto-rotation-x-icon";
	private string SkinAutoRotateY = "auto-rotation-y-icon";
	private string SkinToggleOpen = "legend-toggle-open";
	private string SkinToggleClose = "legend-toggle-close";
	private string SkinContentBackground = "legend-content-background";
	private string SkinTopBackground = "legend-top-background";
	private string SkinNext = "legend-button-next";
	private string SkinListExtend = "legend-list-extend";

	/// <summary>
	/// Instance ids that tell the fullscreen callbacks whether a request moves the panel rect or
	/// the button rect.
	/// </summary>
	public int Pannel = IdGenerator.gen();
	public int PannelButton = IdGenerator.gen();
	
    public LegendPannel(MyModel model)
    {
		_isOpen = false;
		_viewSizeChanging = false;

		_displayChips = false;

		_displayUpChip = false;
		_displayDownChip = false;

		_scroll = new Vector2();
		_lastScrollViewRect = new Rect();
		_lastItemDisplayHeight = 0.0f;	
		
		_components = new List<IViewComponent>();


		// Registers the panel toggle between legendRect and legendFullRect under the Pannel id.
		model.display.onToggleFullscreen (this, Pannel,
			model.display.legendRect, model.display.legendFullRect, 0.5f);
    }


    public event EventHandler<InputEventArgs> RaiseInputEvent;


    public void onDragMoveDetected(Vector2 position, Vector2 delta)
    {
		// Flips y because input positions start at the bottom-left while GUI rects start at the
		// top-left; only drags inside the last drawn panel scroll it.
		Vector2 invPos = new Vector2(
			position.x, 
			Screen.height - position.y);
	
		if (!this._lastDrawRect.Contains(invPos))
		{
			return;
		}
		
		_scroll.y += delta.y;
	}
	
	public bool stopParentInput (InputEventArgs.Type inputType, Vector2 screenInputPosition)
	{
		// Input passes through unless the panel is open and the point is inside it; even then,
		// single and double left clicks still pass.
		if (!_isOpen || !_lastDrawRect.Contains (screenInputPosition)) {
			return false;
		}
		
		bool stopInput = true;
		
		switch (inputType) {		
			case InputEventArgs.Type.MouseLeftClick:				
				stopInput = false;
				break;

			case InputEventArgs.Type.MouseLeft2Click:				
				stopInput = false;
				break;
		}		
		
		return stopInput;
	}
	
	public Rect getDrawRect ()
	{
		return _lastDrawRect;
	}
	

    private void updateLegendView(MyModel model, MyView view)
    {
		float labelWidth = model.display.legendItemRect.width - model.display.legendSwitchRect.width;
		
		float heightCount = 0.0f;

		M3DP.Title legendTitle = model.legend.title;
		
		// The toggle is a square as tall as the header row: switch height plus the title's top
		// padding.
		float toggleSize = 
			model.display.legendSwitchRect.height + GUI.skin.GetStyle(SkinTitle).padding.top;

		GUILayout.BeginArea (model.display.legendRect, GUI.skin.GetStyle(SkinContentBackground));
		GUILayout.BeginHorizontal(GUI.skin.GetStyle(SkinTopBackground), GUILayout.Height(
			model.display.legendSwitchRect.height + GUI.skin.GetStyle(SkinTitle).padding.top));

		// During a resize, a space of the same width stands in for the button, so the title does
		// not shift.
		if (!_viewSizeChanging && GUILayout.Button (string.Empty, 
			GUI.skin.GetStyle(SkinToggleClose),
			GUILayout.Width(toggleSize), GUILayout.Height(toggleSize))) 
		{
			this.toggleFullscreen();	
		} else if (_viewSizeChanging) {
			GUILayout.Space(toggleSize + GUI.skin.GetStyle(SkinToggleClose).margin.left);
		}

		GUILayout.Label (legendTitle.text, GUI.skin.GetStyle(SkinTitle),
				GUILayout.ExpandHeight(true));
		GUILayout.EndHorizontal();
		
		
		// Top spacer: a label of extend height when the up chip shows, otherwise a space of extend
		// height plus 8.
		if(_displayChips && _displayUpChip) { // scroll space replacement for Up chip
			GUILayout.BeginHorizontal();
			GUILayout.Label(string.Empty, GUILayout.Height(model.display.legendExtendSize.y));
			GUILayout.EndHorizontal();
		} else if (!(_displayChips && _displayUpChip)) {
			GUILayout.BeginVertical();
			GUILayout.Space(model.display.legendExtendSize.y + 8.0f);
			GUILayout.EndVertical();
		}
		
		heightCount = 0.0f;
		_scroll = GUILayout.BeginScrollView(_scroll, 
			GUI.skin.GetStyle(SkinScrollbarHorizontal),
			GUI.skin.GetStyle(SkinScrollbarVertical));
		
		foreach(MyModel.Legend.Part part in model.legend.listParts)
		{
			GUILayout.BeginHorizontal();
			
			// In the modeOnlyUActive mode, the visibility and highlight columns are left out.
			if (!model.legend.modeOnlyUActive) {

				// Visibility visualization
				if (part.gameObjectCount > 0 && part.refPart.hideable) {
					// A hidden part shows the "on" switch, which unhides it; a visible part shows
					// the "off" switch, which hides it.
					if (part.isHidden) {
						if (GUILayout.Button(string.Empty, GUI.skin.GetStyle(SkinSwitchOn), GUILayout.Width(model.display.legendSwitchRect.width), GUILayout.Height(model.display.legendSwitchRect.height)))
						{
							model.legend.unhidePartObject(MyModel.Legend.HighlightMode.One, part.label);
						}
					} else {				
						if (GUILayout.Button(string.Empty, GUI.skin.GetStyle(SkinSwitchOff), GUILayout.Width(model.display.legendSwitchRect.width), GUILayout.Height(model.display.legendSwitchRect.height)))
						{
							model.legend.hidePartObject(MyModel.Legend.HighlightMode.One, part.label);
						}
					}
				} else if(model.legend.refLegend.hideableItemCount > 0) {
					GUILayout.Space(model.display.legendSwitchRect.width);
				}
						
						
						
				// Highlight visualization		
				if (part.gameObjectCount > 0 && part.refPart.highlightable) {
					if (!part.isObjectHighlight) { // Is not highlighted State					
						if (GUILayout.Button(string.Empty, GUI.skin.GetStyle(SkinHighlightOff), GUILayout.Width(model.display.legendSwitchRect.width), GUILayout.Height(model.display.legendSwitchRect.height)))
						{
							model.legend.highlightPartObject(MyModel.Legend.HighlightMode.One, part.label);
						}
					} else { // Highlighted State
						if (GUILayout.Button(string.Empty, GUI.skin.GetStyle(SkinHighlightOn), GUILayout.Width(model.display.legendSwitchRect.width), GUILayout.Height(model.display.legendSwitchRect.height)))
						{
							model.legend.unhighlightPartObject(MyModel.Legend.HighlightMode.One, part.label);
						}
					}
				} else if(model.legend.refLegend.highlightableItemCount > 0) {
					GUILayout.Space(model.display.legendSwitchRect.width);
				}
				
				
			} // if
			
			
			if (part.isLabelHighlight) { // Hover visualization
				GUILayout.Label(part.label, GUI.skin.GetStyle(SkinItemHighlight), GUILayout.Width(model.display.legendLabelSize), GUILayout.Height(model.display.legendSwitchRect.height));
			} else { // now about label	and note having just one option
				GUILayout.Label(part.label, GUI.skin.GetStyle(SkinItem), GUILayout.Width(model.display.legendLabelSize), GUILayout.Height(model.display.legendSwitchRect.height));			
			}
			
			
			// When the legend has no hideable or no highlightable items at all, the missing column
			// is padded after the label instead, so every row keeps the same width.
			if (model.legend.refLegend.hideableItemCount == 0) {
				GUILayout.Space(model.display.legendSwitchRect.width);
			}
			
			if (model.legend.refLegend.highlightableItemCount == 0) {
				GUILayout.Space(model.display.legendSwitchRect.width);
			}
			
			// Shows the hotspot, raises the legend and hotspot toggles, and highlights only this
			// part.
			if (!model.hotspot.isOpened && part.hasHotspot) {
				if (GUILayout.Button(string.Empty, GUI.skin.GetStyle(SkinNext), 
					GUILayout.Width(model.display.legendSwitchRect.width), 
					GUILayout.Height(model.display.legendSwitchRect.height)))
				{
					model.hotspot.show(part);
					this.openHotspotView(view); // toggle view fullscreen
					model.legend.highlightPartObject(MyModel.Legend.HighlightMode.OnlyOne, part.label);
				}
			}

			GUILayout.EndHorizontal();

			// Sums the row heights into the content height that onUpdate compares with the visible
			// bottom.
			heightCount += GUILayoutUtility.GetLastRect().height;

		} // foreach
		
		GUILayout.EndScrollView();

		// During Unity's Layout event, GetLastRect returns a 1x1 dummy rect; this check keeps only
		// the measurements from real passes.
		if (GUILayoutUtility.GetLastRect().height > 1.1001f) {
			_lastItemDisplayHeight = heightCount;
			_lastScrollViewRect = GUILayoutUtility.GetLastRect();
		}
		
		if ((_displayChips && _displayDownChip)) { // Scroll space replacement for down chip
			GUILayout.BeginHorizontal();
			GUILayout.Label(string.Empty, GUILayout.Height(model.display.legendExtendSize.y));
			GUILayout.EndHorizontal();
		} else if (!(_displayChips && _displayDownChip)) {
			GUILayout.BeginVertical();
			GUILayout.Space(model.display.legendExtendSize.y + 8.0f);
			GUILayout.EndVertical();
		}
		
		GUILayout.EndArea();
    }


	/// <summary>
	/// The first event toggles this legend; the second uses the same handler with the hotspot view
	/// as sender, so that view toggles too. Neither is sent without a subscriber.
	/// </summary>
	private void openHotspotView(MyView view)
	{
		var handler = RaiseInputEvent;
		
		if (handler != null) {			
			InputEventArgs args = new InputEventArgs(InputEventArgs.Type.ToggleFullscreen);
			args.senderComponent = this;
			handler(this, args);

			// Notify see that it should open
			args = new InputEventArgs(InputEventArgs.Type.ToggleFullscreen);
			args.senderComponent = view.hotspotView;
			handler(this, args);
		}
	}

	private void toggleFullscreen()
	{
		var handler = RaiseInputEvent;
		
		if (handler != null) {			
			InputEventArgs args = new InputEventArgs(InputEventArgs.Type.ToggleFullscreen);
			args.senderComponent = this;			
			handler(this, args);
		}
	}


	private void onToggleButtonGUI(MyModel model, MyView view)	
	{
		GUIStyle btnStyle;

		// Shows the close style while expanded and the open style while collapsed.
		if (model.display.isComponentFullscreen (this)) {
			btnStyle = GUI.skin.GetStyle (SkinToggleClose);
		} else {
			btnStyle = GUI.skin.GetStyle (SkinToggleOpen);
		}

		if(GUI.Button(model.display.legendButtonRect, string.Empty, btnStyle)) {
			this.toggleFullscreen();
		}
	}

	
	#region MODEL VIEW
	public void onUpdateView (MyModel model, MyView view)
	{
		// Hidden while the market data view is fullscreen or any pie menu is open; _isOpen is
		// refreshed only here, so stopParentInput uses the state from the last draw.
		if (!model.display.isComponentFullscreen(view.marketDataView) 
			&& !model.pieMenu.oneIsOpen) 
		{
			_isOpen = model.display.isComponentFullscreen(this);

			if (model.legend.isActive) {
				
				if (_isOpen) {
					this.updateLegendView(model, view);
				} else if (!_isOpen && !model.hotspot.isOpened) {
					this.onToggleButtonGUI(model, view);
				}	
			}
		}		
	}

	public void onUpdate (MyModel model)
	{
		// Chips are off at or below the maximum item count. Otherwise the up chip shows whenever
		// the view has scrolled, and the down chip shows while the rounded visible bottom (view
		// height plus the scroll offset) is below the content height. With view 200 and content
		// 300, scroll 50 gives 250 and the down chip shows; scroll 100 gives 300 and it hides.
		if (model.legend.partCount() <= model.param.legend.maxItemCount) {
			_displayChips = false;
			return; 
		}

		_displayChips = true;

		float height = Mathf.Round(_lastScrollViewRect.height + Mathf.Abs(_scroll.y));
		if (_scroll.y > 0.00001f) {
			_displayUpChip = true;
		} else if (_displayUpChip) {
			_displayUpChip = false;
		}

		if (height < _lastItemDisplayHeight) {
			_displayDownChip = true;
		} else if (_displayDownChip) {
			_displayDownChip = false;
		}
	}
	#endregion MODEL VIEW



	#region MY MODEL EVENT LISTENER
	/// <summary>
	/// request.id picks which rect gets the interpolated value; the flag stays set until the
	/// request completes.
	/// </summary>
	public void onGoToFullscreen (MyModel model, MyModel.Display.FullscreenRequest request)
	{
		if (!_viewSizeChanging) {
			_viewSizeChanging = true;
		}

		if (request.id == Pannel) {
			model.display.legendRect = request.current;
		} else if (request.id == PannelButton) {
			model.display.legendButtonRect = request.current;
		}
	}

	public void onGoToUnfullscreen (MyModel model, MyModel.Display.FullscreenRequest request)
	{
		if (!_viewSizeChanging) {
			_viewSizeChanging = true;
		}

		if (request.id == Pannel) {
			model.display.legendRect = request.current;
		} else if (request.id == PannelButton) {
			model.display.legendButtonRect = request.current;
		}
	}
	
	public void onFullscreenRequestComplete (MyModel model, MyModel.Display.FullscreenRequest request)
	{
		_viewSizeChanging = false;
	}
	#endregion MY MODEL EVENT LISTENER


	#region COMPOSITE PATTERN
	public void updateView (MyModel model, MyView view)
	{
		this.onUpdateView (model, view);
		foreach (IViewComponent comp in _components) {
			comp.updateView(model, view);
		}
		// Recorded after drawing; the drag and input checks use it on the next frame.
		_lastDrawRect = model.display.legendRect;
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


	#region ACCESSORS
	public Vector2 scroll {
		get {
			return _scroll;
		}
	}
	#endregion ACCESSORS
}
