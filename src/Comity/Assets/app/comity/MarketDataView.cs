/*
 * Draws a data panel with its title and subtitle bands, a vertical scroll indicator for the HTML
 * text, previous/next/home buttons, a chapter label and a fullscreen toggle, and turns touch
 * gestures into scrolling, page swipes and input or logic events. The constructor lays out the
 * navigation buttons and registers a normal/fullscreen rect pair for each panel area with
 * model.display.onToggleFullscreen, each pair tagged with its own id. While a fullscreen
 * transition runs, onGoToFullscreen and onGoToUnfullscreen receive the rect for each id and write
 * it into the matching model.display field, and onFullscreenRequestComplete ends the transition.
 * Each frame, update runs onUpdate for the list state, frame changes and swipe requests, and
 * updateView draws through onUpdateView. Gesture callbacks only set flags or raise events, and
 * child components in _components are updated and drawn after this view and can claim input
 * through stopParentInput.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using HTMLEngine;

/*
* Inputs from user handled by this view :
*  - Check the fingertap detection of:
*    - the shortcut
*    - displayed text
*  - Check the drag move on displayed text
*  - touchbond on:
*    - any input, then forward it to view form bottom of the stack.
*/

public class MarketDataView  : IViewComponent {

	public string SkinContent = "market-content";
	/// <summary>
	/// Set by onGoToFullscreen/onGoToUnfullscreen and cleared by onFullscreenRequestComplete; while
	/// true, clicks on the fullscreen toggle raise no event.
	/// </summary>
	private bool _viewSizeChanging = false;

	/// <summary>
	/// Names of GUIStyles looked up by name in the current GUI.skin at draw time; the static ones
	/// can be read without an instance.
	/// </summary>
	public static string SkinContentBackground = "market-content-background";
	public static string SkinContentBackgroundFullscreen = "market-content-background-fullscreen";
	public static string SkinTitlePreview = "title-preview";

	private string SkinTitleBackground = "market-title-background";
	private string SkinTitleBackgroundFullscreen = "market-title-background-fullscreen";
	private string SkinSubtitleBackground = "market-subtitle-background";
	private string SkinSubtitleBackgroundFullscreen = "market-subtitle-background-fullscreen";
	private string SkinContentText = "market-content-text";
	private string SkinContentImage = "market-content-image";
	private string SkinContentSubtitle = "market-content-subtitle";
	public static string SkinContentTitle = "market-content-title";
	private string SkinShortcutCover = "market-shortcut-cover";
	private string SkinShortcutCurrent = "market-shortcut-current";
	private string SkinShortcutOther = "market-shortcut-other";
	private string SkinContentScrollbarVertical = "market-content-scrollbar-vertical";
	private string SkinContentScrollbarHorizontal = "market-content-scrollbar-horizontal";


	public static string SkinIconFullscreenOn = "market-toggle-fullscreen-on";
	public static string SkinIconFullscreenOff = "market-toggle-fullscreen-off";
	public static string SkinNavBackIcon = "market-nav-back-icon";
	public static string SkinNavProgressBackground = "market-nav-progress-background";
	public static string SkinNavProgressLeft = "market-nav-progress-left";
	public static string SkinNavProgressRight = "market-nav-progress-right";
	public static string SkinNavSelection = "market-nav-select";
	public static string SkinNavBackButton = "search-back-button";
	public static string SkinNavNextButton = "search-next-button";

	public static string SkinSectionColoredLabel = "section-colored-label";

	public event EventHandler<InputEventArgs> RaiseInputEvent;
	public event EventHandler<LogicEventArgs> RaiseLogicEvent;

	/// <summary>
	/// Each id tags one rect pair registered with onToggleFullscreen, and the fullscreen callbacks
	/// dispatch on it. Field initializers run in declaration order, so the test `request.id &lt;
	/// ListMiddleIdentifier` groups the ids declared above ListMiddleIdentifier only if
	/// IdGenerator.gen returns increasing values.
	/// </summary>
	private int CameraRectIdentifier = IdGenerator.gen();
	private int Camera2RectIdentifier = IdGenerator.gen();
	private int CoverFlowRectIdentitfier = IdGenerator.gen();
	private int DataRectIdentifier = IdGenerator.gen();
	private int DataTitlePreviewIdentitifer = IdGenerator.gen();
	private int DynMiddleHDRectIdentifier = IdGenerator.gen();
	private int DynButtonMiddleHDRectIdentifier = IdGenerator.gen();
	private int DynRectIdentifier = IdGenerator.gen();
	private int DynTopRectIdentifier = IdGenerator.gen();
	private int ListMiddleIdentifier = IdGenerator.gen();
	private int QcmProgress = IdGenerator.gen();
	private int SubtitleRectIdentifier = IdGenerator.gen();
	private int TextRectIdentifier = IdGenerator.gen();
	private int TitleRectIdentifier = IdGenerator.gen();
	private int ToggleFullscreen = IdGenerator.gen();
	private int ToolsRectIdentifier = IdGenerator.gen();
	private int VideoRectIdentifier = IdGenerator.gen();

	private Vector2 _scroll;
	/// <summary>
	/// Taken from display.switcherSize; x is the side of the square home button and the unit width
	/// of the navigation list.
	/// </summary>
	private Vector2 _shortcutSize;

	/// <summary>
	/// Running sum of the text drag deltas passed to dragText.
	/// </summary>
	private float _pendingDrag;
	/// <summary>
	/// True from a drag that begins over the text area until the drag ends; only then do move
	/// events scroll the text and add to _dragDelta.
	/// </summary>
	private bool _dragStart;
	/// <summary>
	/// Sum of -0.7 times each move delta of a text drag; onDragEndDetected reads it to tell a
	/// horizontal page swipe from a scroll.
	/// </summary>
	private Vector2 _dragDelta;
	/// <summary>
	/// Set at the end of a swipe and consumed by onUpdate, which calls requestNextFrame and clears
	/// both flags there.
	/// </summary>
	private bool _dragRequestPrevious = false;
	private bool _dragRequestNext = false;

	/// <summary>
	/// _navList drives the navigation strip and is reinitialised on each frame change; _textList
	/// holds the text scroll whose globalDrag and max feed updateText and the scroll indicator.
	/// </summary>
	private DragableList _navList = null;
	private DragableList _textList = null;

	/// <summary>
	/// Id of the frame the lists were last initialised for; -1 means none, so checkFrame
	/// reinitialises on the next frame it sees.
	/// </summary>
	private int _currentFrameId;

	private bool _navDragStart;
	private bool _navStationaryStart;

	private string _textId;

	/// <summary>
	/// Navigation button squares, computed once in the constructor in navRect coordinates.
	/// </summary>
	private Rect _homeRect;
	private Rect _prevRect;
	private Rect _nextRect;
	private Rect _sectionLabelRect;

	/// <summary>
	/// _lastNavRect is chosen in onUpdateView and hit-tested by onUpdateTitlePreview. _lastDrawRect
	/// is written at the end of each onUpdateView; until then it is a zero rect, Contains returns
	/// false for it, and the tap and stationary handlers ignore all input.
	/// </summary>
	private Rect _lastNavRect;
	private Rect _lastDrawRect;

	private Rect _shortcutAreaRect;
	/// <summary>
	/// Below the navigation strip and two thirds of the bottom area high; updateContentSubtitleGUI
	/// recomputes it from the current bottom area on each draw.
	/// </summary>
	private Rect _subtitleAreaRect;

	/// <summary>
	/// Stores the model, sets up the drag and list state, lays out the buttons, then registers
	/// every resizable area with the display. The rects registered here are the targets that later
	/// arrive through onGoToFullscreen and onGoToUnfullscreen.
	/// </summary>
	public MarketDataView (MyModel model) {
		_viewSizeChanging = false;
		_chapterStyleNormalTexture = null;

		_model= model;

		_scroll = new Vector2(0,0);
		_components = new List<IViewComponent>();

		// For a bottom area 90 high, subtitleH is 30 and the subtitle rect is 60 high, starting at
		// y = navRect.height.
		float subtitleH = model.display.dataBottomAreaRect.height / 3f;

		_shortcutAreaRect = model.display.navRect;
		_subtitleAreaRect = new Rect(0f,
		                             _shortcutAreaRect.height,
		                             model.display.dataBottomAreaRect.width,
		                             2f * subtitleH);

		_shortcutSize = model.display.switcherSize;

		_shortcutOver = null;

		// Registering for 'to fullscreen' notifications
		_dragStart = false;
		_dragDelta = new Vector2();
		_pendingDrag = 0.001f;

		_dragRequestNext = false;
		_dragRequestPrevious = false;

		_currentFrameId = -1;
		_navList = new DragableList(true, true);
		_navDragStart = false;
		_navStationaryStart = false;

		_textList = new DragableList(false, true);
		_textId = string.Empty;

		// Title preview display
		float navH = 2f * (model.display.navRect.height/3f);
		float yOffset = (model.display.navRect.height - navH)/2f;
		float spacing = navH;

		// Starts two shortcut widths right of the strip's left edge; only its x and y are read
		// below.
		Rect trackpadRect = new Rect(
			model.display.navRect.x + 2f * _shortcutSize.x,
			model.display.navRect.y + yOffset,
			2f * navH + spacing,
			model.display.navRect.y);

		// Square of the shortcut width, moved down by 0.3 of the shortcut's height minus its
		// width; with switcherSize (50, 80) it is 50 wide at navRect.y + 9.
		_homeRect = new Rect (
			model.display.navRect.x,
			model.display.navRect.y + (_shortcutSize.y-_shortcutSize.x)*0.3f,
			_shortcutSize.x,
			_shortcutSize.x);
		// Previous button, chapter label and next button run left to right with one navH gap
		// between them; with navRect.x 0, shortcut width 50 and navH 40 they sit at x 100, 180 and
		// 260.
		_prevRect = new Rect (
			trackpadRect.x,
			trackpadRect.y,
			navH,
			navH);
		_sectionLabelRect = new Rect (
			_prevRect.x + _prevRect.width + spacing,
			_prevRect.y,
			navH,
			navH);

		_nextRect = new Rect (
			_sectionLabelRect.x + _sectionLabelRect.width + spacing,
			_prevRect.y,
			navH,
			navH);

		Rect contentRect;
		// Fullscreen targets: side panels move to an x equal to minus their width, which puts them
		// fully off the left edge, while the title, subtitle and middle bands widen to the full
		// screen width and keep their y and height.
		Rect toolsRect = new Rect (-model.display.dynBottomRect.width, model.display.dynRect.height + model.display.dynBottomRect.height, model.display.dynBottomRect.width, model.display.dynBottomRect.height);
		Rect titleRect = new Rect (0, model.display.dataTopAreaRect.y, model.display.screen.x, model.display.dataTopAreaRect.height);
		Rect subTitleRect = new Rect (0, model.display.dataBottomAreaRect.y,model. display.screen.x, model.display.dataBottomAreaRect.height);
		Rect middleRect = new Rect (0, model.display.dataMiddleAreaRect.y, model.display.screen.x, model.display.dataMiddleAreaRect.height);
		Rect dynTopRect;
		Rect dynMiddleHDRect;
		
		// Camera targets are fractions between 0 and 1. In this template branch both cameras span
		// y 0.11 to 0.91, the main one shrinks to width 0.01 and the secondary one gets the full
		// width. The other branch gives both cameras the full height.
		if (model.m3dp.m3dp.type == M3DP.Type.ZallanexTemplate01)
		{
			contentRect = new Rect (-model.display.dynRect.width, model.display.dataTopRect.y, model.display.dynRect.width, model.display.dynRect.height);
			// In this branch the top panel's target has zero width and sits just below
			// dataTopRect.
			dynTopRect = new Rect (0, model.display.dataTopRect.y + model.display.dataTopRect.height, 0, model.display.dynTopRect.height);
			dynMiddleHDRect = new Rect (-model.display.dynMiddleHDRect.width, model.display.dynMiddleHDRect.y, model.display.dynMiddleHDRect.width, model.display.dynMiddleHDRect.height);

			model.display.onToggleFullscreen(
				this,
				CameraRectIdentifier,
				model.display.cameraRect,
				new Rect(0.0f,0.11f, 0.01f, 0.8f),
				0.5f);
			
			model.display.onToggleFullscreen(
				this,
				Camera2RectIdentifier,
				model.display.camera2Rect,
				new Rect(0.0f,0.11f, 1.0f, 0.8f),
				0.5f);
		}
		else
		{
			contentRect = new Rect (-model.display.dynRect.width, 0f, model.display.dynRect.width, model.display.dynRect.height);
			dynTopRect = new Rect (-model.display.dynTopRect.width, 0f, model.display.dynTopRect.width, model.display.dynTopRect.height);
			dynMiddleHDRect = new Rect (-model.display.dynMiddleHDRect.width, model.display.dynMiddleHDRect.y, model.display.dynMiddleHDRect.width, model.display.dynMiddleHDRect.height);

			model.display.onToggleFullscreen(
				this,
				CameraRectIdentifier,
				model.display.cameraRect,
				new Rect(0.0f, 0f, 0.01f, 1.0f),
				0.5f);
			
			model.display.onToggleFullscreen(
				this,
				Camera2RectIdentifier,
				model.display.camera2Rect,
				new Rect(0.0f, 0f, 1f, 1f),
				0.5f);
		}
		
		model.display.onToggleFullscreen(
			this,
			DynRectIdentifier,
			model.display.dynRect,
			contentRect,
			0.5f);

		model.display.onToggleFullscreen(
			this,
			ToolsRectIdentifier,
			model.display.dynBottomRect,
			toolsRect,
			0.5f);

		model.display.onToggleFullscreen(
			this,
			DynMiddleHDRectIdentifier,
			model.display.dynMiddleHDRect,
			dynMiddleHDRect,
			0.5f);

		// Uses the same source and target as DynMiddleHDRectIdentifier, but its requests fall to
		// the last branch of the fullscreen callbacks, which moves the scene's GUITexture instead
		// of a display field.
		model.display.onToggleFullscreen(
			this,
			VideoRectIdentifier,
			model.display.dynMiddleHDRect,
			dynMiddleHDRect,
			0.5f);
		
		model.display.onToggleFullscreen(
			this,
			TitleRectIdentifier,
			model.display.dataTopAreaRect,
			titleRect,
			0.5f);
		
		model.display.onToggleFullscreen(
			this,
			SubtitleRectIdentifier,
			model.display.dataBottomAreaRect,
			subTitleRect,
			0.5f);
		
		model.display.onToggleFullscreen(
			this,
			TextRectIdentifier,
			model.display.dataMiddleAreaRect,
			middleRect,
			0.5f);
		
		model.display.onToggleFullscreen(
			this,
			DynTopRectIdentifier,
			model.display.dynTopRect,
			dynTopRect,
			0.5f);
		
		model.display.onToggleFullscreen(
			this,
			QcmProgress,
			model.display.qcmDisplayRect,
			model.display.qcmDisplayFullscreenRect,
			0.5f);
		
		model.display.onToggleFullscreen(
			this,
			DataTitlePreviewIdentitifer,
			model.display.dataTitlePreviewRect,
			model.display.dataTitlePreviewFullRect,
			0.5f);
		
		model.display.onToggleFullscreen(
			this,
			ToggleFullscreen,
			model.display.dataExtendButtonRect,
			model.display.dataExtendButtonFullscreenRect,
			0.5f);
		
		// isComponentFullscreen(this), which the draw methods use to pick styles, follows this
		// registration.
		model.display.onToggleFullscreen(
			this,
			DataRectIdentifier,
			model.display.dataRect,
			model.display.fullscreenRect,
			0.5f);
	}

	#region events

	/// <summary>
	/// Touch positions have y counted from the bottom and GUI rects from the top, so y is flipped:
	/// with Screen.height 768 a touch at y 700 becomes 68. A tap outside the last drawn area, or
	/// with no subscriber, is dropped.
	/// </summary>
	public void onFingerTapDetected (int fingerIndex, Vector2 position) {
		Vector2 screenPos = new Vector2(position.x, Screen.height - position.y);
		var action = RaiseInputEvent;
		if (_lastDrawRect.Contains (screenPos) ) {
			if (action != null) {
				InputEventArgs.Type type;

				// Away from iPhone, finger index 0, 1 and 2 map to left, right and middle clicks,
				// and higher indexes return with no event. On iPhone every tap is a left click.
				if( Application.platform != RuntimePlatform.IPhonePlayer ) {
					if (fingerIndex == 0) {
						type = InputEventArgs.Type.MouseLeftClick;
					} else if (fingerIndex == 1) {
						type = InputEventArgs.Type.MouseRightClick;
					} else if (fingerIndex == 2) {
						type = InputEventArgs.Type.MouseMiddleClick;
					} else {
						return;
					}
				}
				else {
					type = InputEventArgs.Type.MouseLeftClick;
				}

				InputEventArgs n = new InputEventArgs(type);
				n.oPoint = screenPos;
				n.senderComponent = this;
				action(this, n);
			}
		}
	}

	/// <summary>
	/// A double tap inside the drawn area sets HtEngine.DefaultFontScale to 0 and marks the
	/// HtmlBehaviour as changed so it renders again.
	/// </summary>
	public void onFingerDoubleTapDetected (int fingerIndex, Vector2 position) {
		Vector2 screenPos = new Vector2(position.x, Screen.height - position.y);

		if (_lastDrawRect.Contains (screenPos) ) {
				HtEngine.DefaultFontScale = 0;
				_model.scene.textDisplayer.GetComponent<TextDisplayer> ()._textRenderer.GetComponent<HtmlBehaviour> ().changed = true;
		}
	}

	/// <summary>
	/// Decides who owns the drag. Over navRect, the navigation list takes it unless a child claims
	/// the input. Elsewhere in dataMiddleRect, the text list takes it, again unless a child claims
	/// it. stopParentInput receives the position before the y flip.
	/// </summary>
	public void onDragBeginDetected (Vector2 position, Vector2 delta) {
		bool overNav;
		Vector2 screenPos = new Vector2(position.x, Screen.height - position.y);

		overNav = _model.display.navRect.Contains(screenPos);
		overNav = overNav && !stopParentInput(InputEventArgs.Type.DragMove, position);

		if (_model.display.dataMiddleRect.Contains(screenPos) &&
				!stopParentInput(InputEventArgs.Type.DragMove, position) && !overNav) {
			_textList.setIsDraging(true);
			_dragStart = true;
		} else if (overNav) {
			_navDragStart = true;
			_navList.setIsDraging(true);
		}
	}

	/// <summary>
	/// Moves outside a started drag are ignored. For a text drag the text scrolls by -0.7 times the
	/// vertical delta. A delta of (-30, 10) calls dragText with -7 and adds (21, -7) to _dragDelta.
	/// </summary>
	public void onDragMoveDetected (Vector2 position, Vector2 delta) {
		Vector2 screenPos;

		if (!_dragStart && !_navDragStart) {
			return;
		}
		screenPos = new Vector2(position.x, Screen.height - position.y);

		_navDragStart = true;

		if (_dragStart) {
			dragText(_model, -(delta.y*0.7f));
			_dragDelta -= delta*0.7f;
		}
	}

	/// <summary>
	/// Turns a text drag into a page request when it ends inside dataRect, moved more horizontally
	/// than vertically, and moved more than a third of the drawn width. All drag state is then
	/// reset whatever the outcome.
	/// </summary>
	public void onDragEndDetected (Vector2 position) {
		Vector2 ePoint;
		float dX;
		float dY;

		ePoint = new Vector2 (position.x, Screen.height - position.y);

		if (_dragStart) {
			if( _model.display.dataRect.Contains( ePoint ) ) {
				dX = Mathf.Abs (_dragDelta.x);
				dY = Mathf.Abs (_dragDelta.y);
				
				if( _dragStart
				   && dX > dY
				   && dX > _lastDrawRect.width / 3 ) {
					// _dragDelta has the opposite sign of the summed finger deltas, so positive
					// summed x requests the next frame. With a drawn width of 600, the threshold
					// is 200: a summed delta of (300, 50) gives (-210, -35), and the request is
					// next.
					if( _dragDelta.x < 0.01f ) {
						_dragRequestNext = true;
					} else if( _dragDelta.x > 0.01f ) {
						_dragRequestPrevious = true;
					}
				}
			}
		}
		_dragDelta = new Vector2 ();
		_dragStart = false;
		_navDragStart = false;
		
		_navList.setIsDraging (false);
		_textList.setIsDraging (false);
	}

	/// <summary>
	/// Stationary-touch callbacks mark the navigation list as held while the touch is inside the
	/// last drawn area.
	/// </summary>
	public void onStationnaryBeginDetected(int fingerIndex, Vector2 position) {
		Vector2 screenPos;
		
		screenPos = new Vector2(position.x, Screen.height - position.y);
		if (!_lastDrawRect.Contains(screenPos)) {
			return;
		}
		
		_navList.setIsStationnary(true);
	}
	
	public void onStationnaryDetected(int fingerIndex, Vector2 position, float ellapse) {
		Vector2 screenPos;
		
		screenPos = new Vector2(position.x, Screen.height - position.y);
		if (!_lastDrawRect.Contains(screenPos)) {
			return;
		}
		
		_navList.setIsStationnary(true);
	}
	
	public void onStationnaryEndDetected(int fingerIndex, Vector2 position, float elapsedTime) {
		Vector2 screenPos;
		
		screenPos = new Vector2(position.x, Screen.height - position.y);
		if (!_lastDrawRect.Contains(screenPos)) {
			return;
		}
		
		_navList.setIsStationnary(false);
	}

	/// <summary>
	/// Ignored outside dataMiddleRect or while the lightbox is open. A negative delta zooms out,
	/// and zero or positive zooms in. Both finger positions are forwarded without the y flip.
	/// </summary>
	public void onPinchMoveDetected (Vector2 fingerPos1, Vector2 fingerPos2, float delta) {
		Vector2 screenPos;
		var action = RaiseInputEvent;

		screenPos = new Vector2(fingerPos1.x, Screen.height - fingerPos1.y);

		if (!_model.display.dataMiddleRect.Contains(screenPos) || _model.lightbox.isOpen )
		{
				return;
		}

		InputEventArgs.Type type;
		
		if (delta < 0) {
			type = InputEventArgs.Type.TextZoomOut;
		} else {
			type = InputEventArgs.Type.TextZoomIn;
		}
		InputEventArgs n = new InputEventArgs(type);
		n.oPoint = fingerPos1;
		n.dPoint = fingerPos2;
		n.fDelta = delta;
		action(this, n);
	}

	/// <summary>
	/// The hit test uses the flipped position, but the scene receives the raw one.
	/// </summary>
	public void onTwoFingerLongPress (Vector2 fingerPos) {
		Vector2 screenPos;
		
		screenPos = new Vector2(fingerPos.x, Screen.height - fingerPos.y);
		if (!_model.display.dataMiddleRect.Contains(screenPos)) {
			return;
		}

		_model.scene.getTextPositionByWorldPosition (fingerPos);
	}


	#endregion

	#region manual scroll

	/// <summary>
	/// The text list gets the negated delta cut toward zero as an int, so a delta of -7.7 becomes
	/// setInstantDrag(7).
	/// </summary>
	private void dragText(MyModel model, float delta) {
		_pendingDrag += delta;
		_textList.setInstantDrag((int) (-delta));
	}

	#endregion

	/// <summary>
	/// True as soon as any child claims this input type at this position; with no children it is
	/// false, and this view then handles the input itself.
	/// </summary>
	public bool stopParentInput (InputEventArgs.Type inputType, Vector2 screenInputPosition) {
		foreach (IViewComponent pannel in _components) {
			if (pannel.stopParentInput (inputType, screenInputPosition)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The area drawn by the last onUpdateView, which is also the area the gesture handlers test
	/// against.
	/// </summary>
	public Rect getDrawRect() {
		return _lastDrawRect;
	}

	/// <summary>
	/// In the template branch, title and subtitle are drawn in screen coordinates with no shortcut
	/// buttons, and the scroll indicator is hidden while the dynamic panel is fullscreen. Otherwise
	/// the indicator is drawn in screen coordinates and the rest inside a group on dataRect, so
	/// their rects are offset by dataRect's origin.
	/// </summary>
	private void updateContentGUI (M3DP.Frame frame, M3DP.Frame cover, MyModel model, MyView view) {
		bool isFullscreen;

		isFullscreen = model.display.isComponentFullscreen(this);
		GUIStyle style;
		
		if (isFullscreen) {
			style = GUI.skin.GetStyle(SkinContentBackgroundFullscreen);
		} else {
			style = GUI.skin.GetStyle(SkinContentBackground);
		}

		if (model.m3dp.m3dp.type == M3DP.Type.ZallanexTemplate01)
		{
			if (!model.display.isComponentFullscreen(view.dynamicPannel))
				updateContentTextGUI(frame, cover, model);
			updateContentTitleGUI(frame, cover, model);
			updateContentSubtitleGUI(frame, cover, model);
		}
		else
		{
			updateContentTextGUI(frame, cover, model);
			GUI.BeginGroup(model.display.dataRect);
			updateContentTitleGUI(frame, cover, model);
			updateContentSubtitleGUI(frame, cover, model);
			updateContentShortcutGUI(frame, cover, model, view);
			GUI.EndGroup();
		}
	}

	/// <summary>
	/// Draws nothing when there is no frame or no title in the current language. The template
	/// branch shows an empty label over the background; otherwise "__" becomes a line break, so
	/// "Part__One" shows on two lines.
	/// </summary>
	private void updateContentTitleGUI (M3DP.Frame frame, M3DP.Frame cover, MyModel model) {
		if (frame == null || frame.getTitle(model.param.lang) == null) {
			return;
		}

		string title;

		if (model.m3dp.m3dp.type == M3DP.Type.ZallanexTemplate01)
		{
			title = string.Empty;
		}
		else
		{
			title = (frame.getTitle(model.param.lang)).Replace("__", "\n");
		}

		GUIStyle titleStyle;
		if(model.m3dp.m3dp.type == M3DP.Type.ZallanexTemplate01 || model.display.isComponentFullscreen(this)) {
			titleStyle = GUI.skin.GetStyle(SkinTitleBackgroundFullscreen);
		} else {
			titleStyle = GUI.skin.GetStyle(SkinTitleBackground);
		}

		GUI.BeginGroup(model.display.dataTopAreaRect, titleStyle);
		GUI.Label(model.display.dataTopAreaRect, title, GUI.skin.GetStyle(SkinContentTitle));
		GUI.EndGroup();
	}

	/// <summary>
	/// The cover's title serves only as a check that one exists; the label text is always empty, so
	/// only the styles are visible.
	/// </summary>
	private void updateContentSubtitleGUI (M3DP.Frame frame, M3DP.Frame cover, MyModel model) {
		if (cover == null || cover.getTitle(model.param.lang) == null) {
			return;
		}

		float subtitleH;
		GUIStyle titleStyle;

		if(model.m3dp.m3dp.type == M3DP.Type.ZallanexTemplate01 || model.display.isComponentFullscreen(this)) {
			titleStyle = GUI.skin.GetStyle(SkinSubtitleBackgroundFullscreen);
		} else {
			titleStyle = GUI.skin.GetStyle(SkinSubtitleBackground);
		}

		subtitleH = model.display.dataBottomAreaRect.height / 3f;

		_subtitleAreaRect = new Rect(0f,
			_shortcutAreaRect.height,
			model.display.dataBottomAreaRect.width,
			2f * subtitleH);

		if (model.m3dp.m3dp.type == M3DP.Type.ZallanexTemplate01)
		{
			GUI.Label(model.display.dataBottomAreaRect, string.Empty, GUI.skin.GetStyle(SkinContentSubtitle));
		}
		else
		{
			GUI.BeginGroup(model.display.dataBottomAreaRect, titleStyle);
			GUI.Label(_subtitleAreaRect, string.Empty, GUI.skin.GetStyle(SkinContentSubtitle));
			GUI.EndGroup();
		}
	}

	/// <summary>
	/// Draws the scroll indicator as two stacked labels down the right edge of the middle area. The
	/// upper part's height is |globalDrag| / |max| of the free height, and the lower part fills the
	/// rest.
	/// </summary>
	private void updateContentTextGUI (M3DP.Frame frame, M3DP.Frame cover, MyModel model) {
		float scrollValue;
		Rect fix;
		Rect scroll;

		float margin = 2f;
		// With a bottom rect 100 high, the bar is (10 - 4) * 2.5 = 15 wide.
		float barWidth = (model.display.dataBottomRect.height * .1f - 2 *margin) * 2.5f;
		float totalHeight = model.display.screen.y - (model.display.dataTopRect.height + model.display.dataBottomRect.height) - 2 * margin;

		float posX = model.display.dataMiddleRect.x + model.display.dataMiddleRect.width - (barWidth + 2 * margin);
		float Y = model.display.dataTopRect.height + margin;

		if (_textList.globalDrag != 0) {
			// With totalHeight 500, globalDrag -150 and max 600, the upper part is 125 high and
			// the lower part 375 high, starting 125 lower. At globalDrag 0 the division is skipped
			// and the lower part fills the bar.
			scrollValue = ((float) Mathf.Abs (_textList.globalDrag) / (float) Mathf.Abs (_textList.max)) * totalHeight;
		} else {
			scrollValue = 0;
		}
		fix = new Rect (posX, Y, barWidth, scrollValue);
		scroll = new Rect (posX, Y + scrollValue, barWidth, totalHeight - scrollValue);

		GUI.Label (fix, string.Empty, GUI.skin.GetStyle (SkinNavProgressLeft));
		GUI.Label (scroll, string.Empty, GUI.skin.GetStyle (SkinNavProgressRight));
	}

	/// <summary>
	/// No buttons are drawn while either loading view is among the view's components. A click on
	/// next or home closes the lightbox and raises goNextFrame with the target frame's id.
	/// </summary>
	private void updateContentShortcutGUI (M3DP.Frame frame, M3DP.Frame cover, MyModel model, MyView view) {
		bool isLoading = view.components.Contains(view.loadingView2) || view.components.Contains(view.loadingView);
		M3DP.Frame requestedFrame = null;

		if (!isLoading) {
			if (GUI.Button (_nextRect, string.Empty, GUI.skin.GetStyle (SkinNavNextButton))) {
				requestedFrame = model.m3dp.getConnectionNextFrame ();
			}

			if (GUI.Button (_homeRect, string.Empty, GUI.skin.GetStyle (SkinShortcutCover)) && !isLoading) {
				requestedFrame = model.m3dp.m3dp.getMainCover ();
			}
		}

		if (requestedFrame != null) {
			if( model.lightbox.isOpen ) {
				model.lightbox.isOpen = false;
			}

			var action = RaiseLogicEvent;
			if (action != null) {
				LogicEventArgs args = new LogicEventArgs(LogicEventArgs.Type.goNextFrame);
				args.frameId = requestedFrame.id;
				action(this, args);
			}
		}
	}

	/// <summary>
	/// The icon style shows the current fullscreen state. Clicks during a transition are ignored,
	/// so a toggle cannot start while rects are still moving.
	/// </summary>
	private void onFullscreenShortcutGUI(MyModel model, MyView view) {
		GUIStyle shortcutStyle;
		var action = RaiseInputEvent;

		if(!model.display.isComponentFullscreen(this)) {
			shortcutStyle = GUI.skin.GetStyle(SkinIconFullscreenOff);
		} else {
			shortcutStyle = GUI.skin.GetStyle(SkinIconFullscreenOn);
		}

		if (GUI.Button (model.display.dataExtendButtonRect, string.Empty, shortcutStyle) && !_viewSizeChanging) {
			InputEventArgs args = new InputEventArgs(InputEventArgs.Type.ToggleFullscreen);
			args.senderComponent = this;
			action(this, args);
		}
	}

	/// <summary>
	/// Shows the title of the hovered navigation item, set by onUpdateTitlePreview, with "__"
	/// turned into line breaks.
	/// </summary>
	private void onTitlePreviewGUI (MyModel model, MyView view) {
		if (_shortcutOver != null) {

			string shortcutTitle = (_shortcutOver.getTitle(model.param.lang)).Replace("__", "\n");

			GUI.Label(model.display.dataTitlePreviewRect,
				shortcutTitle,
				GUI.skin.GetStyle(SkinTitlePreview));
		}
	}

	#region View update

	/// <summary>
	/// Per-frame drawing: content, then, unless a pie menu is open, the navigation buttons, chapter
	/// label and fullscreen toggle. Button clicks become one goNextFrame event. _lastDrawRect is
	/// set last, so gestures in the next frame test against this frame's layout.
	/// </summary>
	public void onUpdateView (MyModel model, MyView view) {
		M3DP.Frame frame;
		M3DP.Frame requestedFrame = null;

		bool isLoading = view.components.Contains(view.loadingView2) || view.components.Contains(view.loadingView);

		// Outside fullscreen the title preview reacts over dataBottomRect; in fullscreen over
		// dataBottomAreaRect.
		if (!model.display.isComponentFullscreen (view.marketDataView)) {
			_lastNavRect = model.display.dataBottomRect;
		} else {
			_lastNavRect = model.display.dataBottomAreaRect;
		}


		frame = model.m3dp.getCurrentFrame ();
		if (frame != null) {
			M3DP.Frame cover = model.m3dp.m3dp.getParentCover (frame);

			updateContentGUI (frame, cover, model, view);
		}

		if (!model.pieMenu.oneIsOpen) {
			frame = model.m3dp.getCurrentFrame ();
			if (frame != null) {
				M3DP.Frame cover = model.m3dp.m3dp.getParentCover (frame);


				updateContentGUI (frame, cover, model, view);

				GUIStyle style = GUI.skin.GetStyle (SkinNavBackButton);
				// goingBack records the direction of the last request, so while loading, the
				// loading icon appears on the button that was pressed.
				if (isLoading && model.m3dp.goingBack) {
					style = GUI.skin.GetStyle (LoadingView2.SkinIconLeft);
				}

				if (GUI.Button (_prevRect, string.Empty, style)) {
					requestedFrame = model.m3dp.getConnectionPreviousFrame ();
					model.m3dp.goingBack = true;
				}

				style = GUI.skin.GetStyle (SkinNavNextButton);
				if (isLoading && !model.m3dp.goingBack) {
					style = GUI.skin.GetStyle (LoadingView2.SkinIconRight);
				}

				// The next button is drawn only when the current frame has a connection at index
				// 0.
				if (model.m3dp.getCurrentFrame ().getConnection (0) != null &&
				    GUI.Button (_nextRect, string.Empty, style)) {
					requestedFrame = model.m3dp.getConnectionNextFrame ();
					model.m3dp.goingBack = false;
				}

				if (GUI.Button (_homeRect, string.Empty, GUI.skin.GetStyle (SkinShortcutCover))) {
					requestedFrame = model.m3dp.m3dp.getMainCover ();
					model.m3dp.goingBack = true;
				}

				GUI.DrawTexture (
					_sectionLabelRect,
					_chapterStyleNormalTexture, ScaleMode.ScaleToFit, false);
				// The label is the chapter id and the page number within the chapter: chapterId 3,
				// cover pageId 10 and frame pageId 12 give "3.3".
				string chapter = cover.chapterId.ToString () + "." + (frame.pageId - cover.pageId + 1).ToString ();
				GUI.Label (_sectionLabelRect, chapter, GUI.skin.GetStyle (SkinSectionColoredLabel));

				// Navigation is raised only while no lightbox image selection is set.
				if (requestedFrame != null && model.imageData.lightboxSelection == null) {
					if (model.lightbox.isOpen) {
						model.lightbox.isOpen = false;
					}

					var action = RaiseLogicEvent;
					if (action != null) {
						LogicEventArgs args = new LogicEventArgs (LogicEventArgs.Type.goNextFrame);
						args.frameId = requestedFrame.id;
						action (this, args);
					}
				}
			}


			if (!model.lightbox.isOpen && !model.display.isComponentFullscreen(view.dynamicPannel)) {
				onFullscreenShortcutGUI (model, view);
			}
		}
		if (model.m3dp.m3dp.type == M3DP.Type.ZallanexTemplate01) {
			_lastDrawRect = model.display.dataMiddleRect;
		} else {
			_lastDrawRect = model.display.dataRect;
		}
	}

	#endregion

	#region notifications

	/// <summary>
	/// Writes request.current into the display field registered under request.id, and marks a
	/// transition as running until onFullscreenRequestComplete.
	/// </summary>
	public void onGoToFullscreen(MyModel model, MyModel.Display.FullscreenRequest request) {
		if (!_viewSizeChanging) {
			_viewSizeChanging = true;
		}

		// Redim all component to fullscreenid
		if (request.id < ListMiddleIdentifier) {
			if (request.id == CameraRectIdentifier) {
				model.scene.cameras.setRect( MyModel.Scene.CameraManager.Select.Main, request.current );
			}
			else if (request.id == Camera2RectIdentifier) {
				model.scene.cameras.setRect( MyModel.Scene.CameraManager.Select.Secondary, request.current );
			}
			else if (request.id == CoverFlowRectIdentitfier) {
				model.display.coverFlowSwitchRect = request.current;
			}
			else if (request.id == DataRectIdentifier) {
				model.display.dataRect = request.current;
			}
			else if (request.id == DataTitlePreviewIdentitifer) {
				model.display.dataTitlePreviewRect = request.current;
			}
			else if (request.id == DynMiddleHDRectIdentifier) {
				model.display.dynMiddleHDRect = request.current;
			}
			else if (request.id == DynButtonMiddleHDRectIdentifier) {
				model.display.dynButtonMiddleHDRect = request.current;
			}
			else if (request.id == DynRectIdentifier) {
				// Moving the side panel also moves the HTML text so it starts at the panel's right
				// edge and runs to the screen's right edge; a panel at x -300 and width 300 gives
				// text at x 0 with the full screen width.
				model.display.dynRect = request.current;
				HtmlBehaviour text = model.scene.textDisplayer.GetComponent<TextDisplayer> ()._textRenderer.GetComponent<HtmlBehaviour> ();
				if (text) {
					text.setViewRect ((int)(request.current.x + request.current.width), text.y, (int)(model.display.screen.x - request.current.x - request.current.width));
				}
			}
			else {
				// Reached by DynTopRectIdentifier, the one registered id in this range without its
				// own branch. The middle data area is then rebuilt from dynRect's right edge to
				// the screen edge: xMax 300 on a 1024-wide screen gives x 300 and width 724.
				model.display.dynTopRect = request.current;
				model.display.dataMiddleRect = new Rect(
					model.display.dynRect.xMax, 
					model.display.dataMiddleRect.y, 
					model.display.screen.x - model.display.dynRect.xMax, 
					model.display.dataMiddleRect.height );
			}
		}
		else if (request.id == QcmProgress) {
			model.display.qcmDisplayRect = request.current;
		}
		else if (request.id == SubtitleRectIdentifier) {
			model.display.dataBottomAreaRect = request.current;
		}
		else if (request.id == TextRectIdentifier) {
			model.display.dataMiddleAreaRect = request.current;
		}
		else if (request.id == TitleRectIdentifier) {
			model.display.dataTopAreaRect = request.current;
		}
		else if (request.id == ToggleFullscreen) {
			model.display.dataExtendButtonRect = request.current;
		}
		else if (request.id == ToolsRectIdentifier) {
			model.display.dynBottomRect = request.current;
		}
		else {
			// Reached by VideoRectIdentifier. The GUITexture inset starts 4 below the tools height
			// and is 8 shorter; a request (0, 100, 400, 300) with a tools rect 40 high gives (0,
			// 144, 400, 292).
			GUITexture texture;
			
			texture = (GUITexture)model.scene.getComponent( "GUITexture" );
			if (texture) {
				texture.pixelInset = new Rect(
					request.current.x,
					request.current.y + model.display.dynBottomRect.height + 4,
					request.current.width,
					request.current.height - 8);
			}
		}
	}

	/// <summary>
	/// Mirrors onGoToFullscreen. The one difference is the text width, which here is dataRect's
	/// width minus the side panel's width instead of the space to the screen edge.
	/// </summary>
	public void onGoToUnfullscreen(MyModel model, MyModel.Display.FullscreenRequest request) {
		if (!_viewSizeChanging) {
			_viewSizeChanging = true;
		}
		
		// Redim all component to fullscreenid
		if (request.id < ListMiddleIdentifier) {
			if (request.id == CameraRectIdentifier) {
				model.scene.cameras.setRect( MyModel.Scene.CameraManager.Select.Main, request.current );
			}
			else if (request.id == Camera2RectIdentifier) {
				model.scene.cameras.setRect( MyModel.Scene.CameraManager.Select.Secondary, request.current );
			}
			else if (request.id == CoverFlowRectIdentitfier) {
				model.display.coverFlowSwitchRect = request.current;
			}
			else if (request.id == DataRectIdentifier) {
				model.display.dataRect = request.current;
			}
			else if (request.id == DataTitlePreviewIdentitifer) {
				model.display.dataTitlePreviewRect = request.current;
			}
			else if (request.id == DynMiddleHDRectIdentifier) {
				model.display.dynMiddleHDRect = request.current;
			}
			else if (request.id == DynButtonMiddleHDRectIdentifier) {
				model.display.dynButtonMiddleHDRect = request.current;
			}
			else if (request.id == DynRectIdentifier) {
				model.display.dynRect = request.current;
				HtmlBehaviour text = model.scene.textDisplayer.GetComponent<TextDisplayer> ()._textRenderer.GetComponent<HtmlBehaviour> ();
				if (text) {
					text.setViewRect ((int)(request.current.x + request.current.width), text.y, (int)(model.display.dataRect.width - request.current.width));
				}
			}
			else {
				model.display.dynTopRect = request.current;
				model.display.dataMiddleRect = new Rect(
					model.display.dynRect.xMax, 
					model.display.dataMiddleRect.y, 
					model.display.screen.x - model.display.dynRect.xMax, 
					model.display.dataMiddleRect.height );
			}
		}
		else if (request.id == QcmProgress) {
			model.display.qcmDisplayRect = request.current;
		}
		else if (request.id == SubtitleRectIdentifier) {
			model.display.dataBottomAreaRect = request.current;
		}
		else if (request.id == TextRectIdentifier) {
			model.display.dataMiddleAreaRect = request.current;
		}
		else if (request.id == TitleRectIdentifier) {
			model.display.dataTopAreaRect = request.current;
		}
		else if (request.id == ToggleFullscreen) {
			model.display.dataExtendButtonRect = request.current;
		}
		else if (request.id == ToolsRectIdentifier) {
			model.display.dynBottomRect = request.current;
		}
		else {
			GUITexture texture;
			
			texture = (GUITexture)model.scene.getComponent( "GUITexture" );
			if (texture) {
				texture.pixelInset = new Rect(
					request.current.x,
					request.current.y + model.display.dynBottomRect.height + 4,
					request.current.width,
					request.current.height - 8);
			}
		}
	}
	
	/// <summary>
	/// Ends the transition, so the fullscreen toggle responds again.
	/// </summary>
	public void onFullscreenRequestComplete(MyModel model, MyModel.Display.FullscreenRequest request) {
		_viewSizeChanging = false;
	}

	#endregion

	#region tren

	/// <summary>
	/// Draws this view first and then each child, so children are painted over it.
	/// </summary>
	public void updateView (MyModel model, MyView view) {
		onUpdateView (model, view);
		foreach (IViewComponent pannel in _components) {
			pannel.updateView (model, view);
		}
	}

	/// <summary>
	/// Finds the neighbour of the current frame in its cover's section list and raises goNextFrame
	/// for it. For items with ids 5, 8 and 9 and current frame 8, a next request gives 9 and a
	/// previous request gives 5. No event is raised when there is no neighbour or its id is not
	/// positive, and both request flags are cleared either way.
	/// </summary>
	private void requestNextFrame (MyModel model) {
		int navIndex;
		int reqId;
		int nextId;
		int prevId;
		M3DP.Frame cFrame = model.m3dp.getCurrentFrame ();
		M3DP.Frame cover = model.m3dp.m3dp.getParentCover (cFrame);
		List<M3DP.Frame> items = model.m3dp.m3dp.getSectionItems (cover);

		nextId = -1;
		prevId = -1;

		reqId = cFrame.id;
		navIndex = -1;

		foreach (M3DP.Frame item in items) {
			if (_dragRequestNext) {
				if (prevId == reqId && prevId > 0) {
					nextId = item.id;
					break;
				}
			} else if (item.id == reqId && prevId > 0) {
				nextId = prevId;
				navIndex--;
				break;
			}
			prevId = item.id;
			navIndex++;
		}
		
		_dragRequestNext = false;
		_dragRequestPrevious = false;

		if(nextId > 0) {
			var action = RaiseLogicEvent;

			_navList.setCurrentIndex (navIndex);

			LogicEventArgs args = new LogicEventArgs(LogicEventArgs.Type.goNextFrame);
			args.frameId = nextId;
			action(this, args);
		}
	}

	/// <summary>
	/// Shows a preview only while the mouse is over the nav area. It uses the navigation list item
	/// at relative index -1.5 when that index is inside the section, and clears the preview when
	/// that item is the current frame.
	/// </summary>
	private void onUpdateTitlePreview (MyModel model, MyView view) {
		M3DP.Frame sFrame;
		M3DP.Frame cFrame;
		M3DP.Frame cover=null;
		List<M3DP.Frame> items;

		if (!_lastNavRect.Contains (Event.current.mousePosition)) {
			_shortcutOver = null;
			return;
		}

		cFrame = model.m3dp.getCurrentFrame ();
		if (cFrame == null) {
			return;
		}
		cover = model.m3dp.m3dp.getParentCover (cFrame);
		items = model.m3dp.m3dp.getSectionItems (cover);

		if (_navList.getRelativeCurrentIndex (-1.5f) < items.Count) {
			sFrame = items [_navList.getRelativeCurrentIndex (-1.5f)];
			if (sFrame.id != cFrame.id) {
				_shortcutOver = sFrame;
			} else {
				_shortcutOver = null;
			}
		}
	}

	//Key on demand update
	public void updateNavIndex(int idx, bool forceUpdate) {
		// With forceUpdate the list applies the index at once instead of at the next onUpdate.
		_navList.setCurrentIndex (idx);
		if (forceUpdate) {
			_navList.update (0f);
		}
	}

	#endregion

	#region template design

	// Put here all analyze that has to be get once per frame
	// And that is not related to any update caused by the drawing
	public void onUpdate (MyModel model) {
		// Order matters: list state updates first, checkFrame may then reinitialise both lists for
		// a new frame, and a pending swipe is turned into navigation last.
		updateNavigation ();
		updateText (model);
		checkFrame(model);

		if (_dragRequestNext || _dragRequestPrevious) {
			requestNextFrame (model);
		}
	}

	/// <summary>
	/// Runs this view's per-frame logic, then each child's.
	/// </summary>
	public void update (MyModel model) {
		onUpdate (model);
		foreach (IViewComponent pannel in _components) {
			pannel.update (model);
		}
	}

	/// <summary>
	/// List.Add allows the same component twice, and remove takes out only the first occurrence.
	/// </summary>
	public void add (IViewComponent component) {
		_components.Add (component);
	}

	public void remove (IViewComponent component) {
		_components.Remove (component);
	}

	public void removeAll () {
		_components.Clear ();
	}

	/// <summary>
	/// Returns the live list, so callers' changes affect which children are updated and drawn.
	/// </summary>
	public List<IViewComponent> components {
		get {
			return _components;
		}
	}

	/// <summary>
	/// After the text list changes, its max becomes the HTML height, and the view is shifted up by
	/// |globalDrag| clamped to 0..height. With minY 100, height 800 and globalDrag -250, y becomes
	/// -150.
	/// </summary>
	private void updateText(MyModel model) {
		_textList.update (0f);

		if (_textList.changed ) {
			HtmlBehaviour htmlBehaviour;
			htmlBehaviour = model.scene.textDisplayer.GetComponent<TextDisplayer> ()._textRenderer.GetComponent<HtmlBehaviour> ();
			_textList.max = htmlBehaviour.height;
			htmlBehaviour.setViewRect (
				htmlBehaviour.x,
				htmlBehaviour.minY - Mathf.Clamp(Mathf.Abs(_textList.globalDrag), 0, htmlBehaviour.height),
				htmlBehaviour.width
				);
		}
	}

	#endregion

	/// <summary>
	/// Fetches the chapter background texture only when the cover's chapter colour differs from the
	/// cached one, then advances the navigation list.
	/// </summary>
	private void updateNavigation() {
		Color curColor;
		M3DP.Frame frame = _model.m3dp.getCurrentFrame ();
		M3DP.Frame cover = _model.m3dp.m3dp.getParentCover (frame);

		CameraBackgroundColorSwitcher switcher = _model.scene.mainCamera.GetComponent<CameraBackgroundColorSwitcher> ();

		if (cover != null && switcher) {
			curColor = switcher.getColor (cover.chapterId);
			if (_chapterStyleColor != curColor) {
				_chapterStyleNormalTexture = switcher.getTexture (cover.chapterId);
				_chapterStyleColor = curColor;
			}
		}

		_navList.update (0f);
	}

	private void onNavSmoothEnded(int leftDiff, int rightDiff) {
	}

	/// <summary>
	/// On a new current frame, rebuilds the navigation list four shortcuts wide, right of the home
	/// button, over the cover's section items, and resets the text list to zero. With no frame the
	/// id goes back to -1, so the same frame later triggers a rebuild.
	/// </summary>
	private void checkFrame(MyModel model) {
		Rect navListRect;

		M3DP.Frame cFrame = model.m3dp.getCurrentFrame ();

		if (cFrame != null) {
			if (_currentFrameId < 0 || _currentFrameId != cFrame.id) {
				M3DP.Frame cover = model.m3dp.m3dp.getParentCover (cFrame);
				List<M3DP.Frame> items = model.m3dp.m3dp.getSectionItems (cover);

				_currentFrameId = cFrame.id;
				navListRect = new Rect (
					model.display.navRect.x + _shortcutSize.x,
					model.display.navRect.y + model.display.navRect.height * .1f,
					4 * _shortcutSize.x,
					_shortcutSize.y);
				_navList.init (true, new Vector2 (navListRect.x, navListRect.y), new Vector2 (navListRect.width, navListRect.height), 4, items.Count-1);
				_textList.init (false, new Vector2(), new Vector2 (), 0, 0);
			}

		}
		else
		{
			if (_currentFrameId >= 0)
			{
				_currentFrameId = -1;
			}
		}
	}

	/// <summary>
	/// Hovered navigation item, or null; written by onUpdateTitlePreview.
	/// </summary>
	private M3DP.Frame _shortcutOver;
	/// <summary>
	/// Kept from the constructor for gesture callbacks, which receive no model.
	/// </summary>
	private MyModel _model;
	private MyModel _view;

	private List<IViewComponent> _components;
	/// <summary>
	/// Drawn behind the chapter label, and replaced by updateNavigation when the chapter colour
	/// changes.
	/// </summary>
	private Texture2D _chapterStyleNormalTexture;
	private Color _chapterStyleColor;
}
