/*
 * Hosts a set of child view components and turns raw gesture callbacks into InputEventArgs raised
 * through RaiseInputEvent, limited to the panel's last drawn rectangle. Child add and remove
 * requests are queued and applied at the start of update, so the child list never changes while it
 * is being enumerated. The constructor registers pairs of normal and fullscreen rectangles with
 * model.display under generated ids. The display later calls onGoToFullscreen and
 * onGoToUnfullscreen with those ids, and those methods write the interpolated rectangle back into
 * the matching model field or camera. _viewSizeChanging stays set from the first of these calls
 * until onFullscreenRequestComplete, and while it is set the fullscreen toggle button ignores
 * clicks.
 */
using UnityEngine;
using System.Collections.Generic;
public class DynamicPannel : IViewComponent {

    /// <summary>
    /// GUI skin style names for the toggle button: the Off style is drawn while this panel is not
    /// fullscreen and the On style while it is.
    /// </summary>
    public static string SkinIconFullscreenOn
        = "dyn-toggle-fullscreen-on";
    public static string SkinIconFullscreenOff
        = "dyn-toggle-fullscreen-off";

 	/// <summary>
 	/// Single outlet for every gesture and button event this panel produces; each handler checks it
 	/// for null first and drops the input when nothing is subscribed.
 	/// </summary>
 	public event System.EventHandler<InputEventArgs> RaiseInputEvent;

	/// <summary>
	/// True from the first onGoToFullscreen or onGoToUnfullscreen callback until
	/// onFullscreenRequestComplete; onFullscreenShortcutGUI ignores clicks on the toggle button
	/// while it is set.
	/// </summary>
	private bool _viewSizeChanging;
	/// <summary>
	/// Gesture locks: a pinch start returns early while rotation is active, and a rotation start
	/// returns early while zoom is active, so at most one of these two flags is true at a time.
	/// </summary>
	private bool _useZoom;
	private bool _useRotation;
	/// <summary>
	/// GUI-space rectangle used for hit testing. It is copied from model.display.dynRect at the end
	/// of updateView, so input is tested against the previous frame's layout. Until the first
	/// updateView it is the default zero-size rect, which contains no point, so rect-checked input
	/// is dropped.
	/// </summary>
	Rect _lastDrawRect;


    /// <summary>
    /// Per-instance ids taken from IdGenerator in declaration order; C# runs field initializers top
    /// to bottom. They are the keys passed to onToggleFullscreen and matched again in the onGoTo
    /// callbacks.
    /// </summary>
    int AlertRectIdentifier
        = IdGenerator.gen();
    int VideoControllerRectIdentifier
        = IdGenerator.gen();
    int AutoXRotateRectIdentifier
        = IdGenerator.gen();
    int AutoYRotateRectIdentifier
        = IdGenerator.gen();
    int CameraRectIdentifier
        = IdGenerator.gen();
    int Camera2RectIdentifier
        = IdGenerator.gen();
    int CoverFlowRectIdentitfier
        = IdGenerator.gen();
    int CoverFlowHRectIdentitfier
        = IdGenerator.gen();
    int CoverFlowVRectIdentitfier
        = IdGenerator.gen();
    int DynRectIdentifier
        = IdGenerator.gen();
    int DynTopRectIdentifier
        = IdGenerator.gen();
    int DataRectIdentifier
        = IdGenerator.gen();
    int DynMiddleHDRectIdentifier
        = IdGenerator.gen();
    int DynButtonMiddleHDRectIdentifier
        = IdGenerator.gen();
    /// <summary>
    /// Acts only as a split point: both onGoTo callbacks test request.id against this value to
    /// choose which if-chain to search. Ids declared above it are expected to compare lower, so
    /// moving a field across this line changes which chain handles it.
    /// </summary>
    int ListMiddleIdentifier
        = IdGenerator.gen();
 	int LoadingRectIdentifier
 		= IdGenerator.gen();
    int PieMenuRectIdentifier
        = IdGenerator.gen();
    int PieMenuItemRectIdentifier
        = IdGenerator.gen();
    int PieMenuItemLargeRectIdentifier
        = IdGenerator.gen();
    int PovListIdentifier
        = IdGenerator.gen();
    int ResetRectIdentifier
        = IdGenerator.gen();
    int SceneSwitchIdentifier
        = IdGenerator.gen();
    int ToolsRectIdentifier
        = IdGenerator.gen();
    int ToggleFullscreen
        = IdGenerator.gen();
    int TriggerRectIdentifier
        = IdGenerator.gen();
    public int VideoListRectIdentifier
        = IdGenerator.gen();
    int VideoRectIdentifier
        = IdGenerator.gen();


	/// <summary>
	/// Pending additions and removals, applied to _components in onUpdate, so add and remove are
	/// safe to call while update or updateView is iterating the children.
	/// </summary>
	List<IViewComponent> _toAdd;
	List<IViewComponent> _toRemove;
	List<IViewComponent> _components;

	/// <summary>
	/// Builds the empty lists, clears the gesture and resize flags, then registers each animated
	/// region with its normal rect, its fullscreen rect and the same 0.5f argument.
	/// </summary>
	public DynamicPannel (MyModel model) {

		_components = new List<IViewComponent>();
		_toAdd = new List<IViewComponent>();
		_toRemove = new List<IViewComponent>();


		_viewSizeChanging = false;
		_useZoom = false;
		_useRotation = false;


		// Each call ties this component and an id to a normal and a fullscreen rect; the display
		// reports the transition back through onGoToFullscreen or onGoToUnfullscreen with that id.
		model.display.onToggleFullscreen (this, DynRectIdentifier, 
		                                 model.display.dynRect,
		                                 model.display.dynFullScreenRect,
		                                 0.5f);

		model.display.onToggleFullscreen (this, DynTopRectIdentifier,
		                                 model.display.dynTopRect,
		                                 model.display.dynTopFullscreenRect,
		                                 0.5f);

        Rect dataRectFullscren;

        // The template type selects the camera fullscreen rects and the height source for the data
        // panel's fullscreen rect.
        if (model.m3dp.m3dp.type == M3DP.Type.ZallanexTemplate01) {

     		model.display.onToggleFullscreen (this, CameraRectIdentifier,
		                                 	 model.display.cameraRect,
		                                 	 new Rect(0.0f, 0.11f, 1.0f, 0.8f),
		                                 	 0.5f);

    		// Secondary camera target rect in this template: the same vertical band as the main
    		// camera (y 0.11, height 0.8) but starting at x 0.9999 with width 0.1.
    		model.display.onToggleFullscreen (this, Camera2RectIdentifier,
		                                 	 model.display.camera2Rect,
		                                 	 new Rect(0.9999f, 0.11f, 0.1f, 0.8f),
		                                 	 0.5f);

            // Fullscreen data rect is shifted right by one full width and pinned to y 0, with
            // height taken from dataMiddleRect; for example x 0.7 and width 0.3 give a target x of
            // 1.0.
            dataRectFullscren = new Rect(model.display.dataRect.x  + model.display.dataRect.width,
                                         0,
                                         model.display.dataRect.width,
                                         model.display.dataMiddleRect.height);

        }
        else {

     		model.display.onToggleFullscreen (this, CameraRectIdentifier,
		                                 	 model.display.cameraRect,
		                                 	 new Rect(0.0f, 0.0f, 1.0f, 1.0f),
		                                 	 0.5f);

    		model.display.onToggleFullscreen (this, Camera2RectIdentifier,
		                                 	 model.display.camera2Rect,
		                                 	 new Rect(0.9999f, 0.0f, 1.0f, 1.0f),
		                                 	 0.5f);
    		

            // Same rightward shift as the template branch, but the height comes from dataRect
            // itself.
            dataRectFullscren = new Rect(model.display.dataRect.x  + model.display.dataRect.width,
                                         0,
                                         model.display.dataRect.width,
                                         model.display.dataRect.height);
        }

		model.display.onToggleFullscreen (this, DataRectIdentifier,
		                                 model.display.dataRect,
		                                 dataRectFullscren,
		                                 0.5f);

		model.display.onToggleFullscreen (this, VideoControllerRectIdentifier,
		                                 model.display.videoControllerRect,
		                                 model.display.videoControllerFullRect,
		                                 0.5f);
        
        model.display.onToggleFullscreen(this, ToolsRectIdentifier,
                                         model.display.dynBottomRect,
                                         model.display.dynBottomFullscreenRect,
                                         0.5f);
        
        model.display.onToggleFullscreen (this, DynMiddleHDRectIdentifier,
                                         model.display.dynMiddleHDRect,
                                         model.display.dynMiddleHDFullscreenRect,
                                         0.5f);

		model.display.onToggleFullscreen (this, DynButtonMiddleHDRectIdentifier,
		                                 model.display.dynButtonMiddleHDRect,
		                                 model.display.dynButtonMiddleHDFullscreenRect,
		                                 0.5f);

        model.display.onToggleFullscreen (this, CoverFlowRectIdentitfier,
                                         model.display.coverFlowSwitchRect,
                                         model.display.coverFlowSwitchFullscreenRect,
                                         0.5f);


        // Video region reuses the dynMiddleHD rect pair, so it animates between the same bounds as
        // DynMiddleHDRectIdentifier.
        model.display.onToggleFullscreen (this, VideoRectIdentifier,
                                         model.display.dynMiddleHDRect,
                                         model.display.dynMiddleHDFullscreenRect,
                                         0.5f);


        model.display.onToggleFullscreen (this, PieMenuRectIdentifier,
                                         model.display.pieMenuRect,
                                         model.display.pieMenuFullscreenRect,
                                         0.5f);

     	model.display.onToggleFullscreen (this, PieMenuItemRectIdentifier,
                                         model.display.pieMenuItemRect,
                                         model.display.pieMenuItemFullscreenRect,
                                         0.5f);

        model.display.onToggleFullscreen (this, PieMenuItemLargeRectIdentifier,
                                         model.display.pieMenuItemLargeRect,
                                         model.display.pieMenuItemFullscreenLargeRect,
                                         0.5f);

    	model.display.onToggleFullscreen (this, AutoXRotateRectIdentifier,
    	                                 model.display.autoXRotationRect,
    	                                 model.display.autoXRotationFullRect,
    	                                 0.5f);	

		model.display.onToggleFullscreen (this, AutoYRotateRectIdentifier,
                                         model.display.autoYRotationRect,
                                         model.display.autoYRotationFullRect,
                                         0.5f);

        model.display.onToggleFullscreen (this, AlertRectIdentifier,
                                         model.display.alertRect,
                                         model.display.alertFullscreenRect,
                                         0.5f);

        model.display.onToggleFullscreen (this, ResetRectIdentifier,
                                         model.display.povResetButtonRect,
                                         model.display.povResetFullscreenButtonRect,
                                         0.5f);

        model.display.onToggleFullscreen (this, TriggerRectIdentifier,
                                         model.display.triggerButtonRect,
                                         model.display.triggerFullscreenButtonRect,
                                         0.5f);

        model.display.onToggleFullscreen (this, SceneSwitchIdentifier,
                                         model.display.sceneSwitchButtonRect,
                                         model.display.sceneSwitchButtonFullRect,
                                         0.5f);

        // Registered through the overload without a component argument, unlike every other
        // registration here.
        model.display.onToggleFullscreen (VideoListRectIdentifier,
                                         model.display.listVideoRect,
                                         model.display.listVideoFullscreenRect,
                                         0.5f);

        model.display.onToggleFullscreen (this, PovListIdentifier,
                                         model.display.povListFirstButtonRect,
                                         model.display.povListFirstFullscreenButtonRect,
                                         0.5f);

    	model.display.onToggleFullscreen (this, ToggleFullscreen,
                                         model.display.dynExtendButtonRect,
                                         model.display.dynExtendButtonFullscreenRect,
                                         0.5f);  

        model.display.onToggleFullscreen (this, CoverFlowHRectIdentitfier,
                                         model.display.coverFlowHorizontalPreviewRect,
                                         model.display.coverFlowHorizontalPreviewFullscreenRect,
                                         0.5f);

        model.display.onToggleFullscreen (this, CoverFlowVRectIdentitfier,
                                         model.display.coverFlowVerticalPreviewRect,
                                         model.display.coverFlowVerticalPreviewFullscreenRect,
                                         0.5f);



	}


	/// <summary>
	/// Asks each current child whether it claims the input at this point. The first child that
	/// returns true stops the panel from raising the event; with no children the panel always
	/// handles the input itself.
	/// </summary>
	private bool childBlockInput(Vector2 inputPosition, InputEventArgs.Type inputType)
	{
		foreach(IViewComponent component in _components)
		{
			if(component.stopParentInput(inputType, inputPosition))
				return true;
		}
		return false;
	}

	public	void	onStationnaryDetected( int fingerId, Vector2 fingerPos, float duration) 
	{
		// Input positions have a bottom-left origin while GUI rects use top-left, so y is flipped
		// before hit testing; for example, with Screen.height 800 an input at y 100 becomes y 700.
		Vector2 p = new Vector2(fingerPos.x, Screen.height - fingerPos.y);

		// Finger id 1 skips the rectangle test; any other id must fall inside the last drawn rect.
		// Children are asked about this point as a DragMove.
		if ((fingerId != 1
		     && !_lastDrawRect.Contains(p))
		    || RaiseInputEvent == null
		    || childBlockInput(p, InputEventArgs.Type.DragMove))
			return;

		// Stay events are raised only while the primary mouse button is held or was pressed this
		// frame.
		if (!Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0))
			return;


		InputEventArgs.Type inputType = InputEventArgs.Type.MouseLeftStay;

		InputEventArgs ev = new InputEventArgs(inputType);
		ev.oPoint = p;
		// time carries the frame's deltaTime.
		ev.time = Time.deltaTime;

    	RaiseInputEvent(this, ev);		
	}

	public	void	onDragBeginDetected(Vector2 position, Vector2 delta)
	{
		Vector2 p = new Vector2(position.x, Screen.height - position.y);

		// Drag start requires the flipped point inside the panel, a subscriber, and no child
		// claiming DragStart.
		if (!_lastDrawRect.Contains(p)
		    || RaiseInputEvent == null
		    || childBlockInput(p, InputEventArgs.Type.DragStart))
			return;

		InputEventArgs ev = new InputEventArgs(InputEventArgs.Type.DragStart);
		ev.oPoint = p;
		ev.delta = delta;
		ev.time = Time.deltaTime;

    	RaiseInputEvent(this, ev);
	}

	public	void	onDragMoveDetected(Vector2 position, Vector2 delta)
	{
		Vector2 p = new Vector2(position.x, Screen.height - position.y);
		if (!_lastDrawRect.Contains(p)
		    || RaiseInputEvent == null
		    || childBlockInput(p, InputEventArgs.Type.DragMove))
			return;


		InputEventArgs.Type	inputType;

		// The button decides the event type: primary gives DragMove, secondary gives
		// DragRightMove, and with neither held no event is raised.
		if(Input.GetMouseButton(0) || Input.GetMouseButtonDown(0))
			inputType = InputEventArgs.Type.DragMove;
		else	if(Input.GetMouseButton(1) || Input.GetMouseButtonDown(1)) {
				inputType = InputEventArgs.Type.DragRightMove;
		} else
						return;


		InputEventArgs ev = new InputEventArgs(inputType);
		ev.oPoint = p;
		// dPoint is the flipped origin plus the raw delta; for p (100,700) and delta (5,-3) it is
		// (105,697).
		ev.dPoint = p + delta;
		ev.delta = delta;
		ev.time = Time.deltaTime;

    	RaiseInputEvent(this, ev);
	}

	public	void	onDragEndDetected(Vector2 position)
	{
		// No rectangle or child test here, so a drag that ends outside the panel still produces
		// DragEnd for listeners that saw the start.
		if (RaiseInputEvent == null)
			return;

		InputEventArgs ev = new InputEventArgs(InputEventArgs.Type.DragEnd);
		ev.time = Time.deltaTime;

    	RaiseInputEvent(this, ev);
	}
	
	public	void	onDrag2MoveDetected(Vector2 position, Vector2 delta)
	{

		// Two-finger drag is suppressed while a pinch or rotation is in progress, so the same
		// fingers do not pan and zoom or rotate at once.
		if(_useRotation || _useZoom) return;

		Vector2 p = new Vector2(position.x, Screen.height - position.y);
		if (!_lastDrawRect.Contains(p)
		    || RaiseInputEvent == null
		    || childBlockInput(p, InputEventArgs.Type.Drag2Move))
			return;
		
		InputEventArgs ev = new InputEventArgs(InputEventArgs.Type.Drag2Move);
		ev.oPoint = p;
		ev.dPoint = p + delta;
		ev.delta = delta;
		ev.time = Time.deltaTime;
		
    	RaiseInputEvent(this,ev);
	}

	public	void	onFingerTapDetected(int fingerIndex, Vector2 position)
	{
		Vector2 p = new Vector2(position.x, Screen.height - position.y);
		if (!_lastDrawRect.Contains(p)
		    || RaiseInputEvent == null)
			return;
		
		InputEventArgs.Type	inputType;

		// Off the iPhone player, finger index 0, 1 and 2 map to left, right and middle click, and
		// any other index is ignored; on the iPhone player every tap is a left click.
		if(Application.platform != RuntimePlatform.IPhonePlayer) {
			
			if(fingerIndex == 0)
				inputType = InputEventArgs.Type.MouseLeftClick;
			else	if(fingerIndex == 1)
					inputType = InputEventArgs.Type.MouseRightClick;
					else	if(fingerIndex == 2)
							inputType = InputEventArgs.Type.MouseMiddleClick;
							else
							return;
		}else
			inputType = InputEventArgs.Type.MouseLeftClick;


		// Child blocking is checked only after the type is known, because stopParentInput receives
		// the type.
		if(childBlockInput(p, inputType))
			return;

		InputEventArgs ev = new InputEventArgs(inputType);
		ev.oPoint = p;
		ev.senderComponent = this;

        RaiseInputEvent(this,ev);
	}

	public	void	onPinchStartDetected(Vector2 fingerPos1, Vector2 fingerPos2)
	{

		// The zoom flag is set before the rectangle and child checks, so a pinch that starts
		// outside the panel still blocks rotation until onPinchEndDetected.
		if(_useRotation) return;

		_useZoom = true;

		Vector2 p = new Vector2(fingerPos1.x, Screen.height - fingerPos1.y);
		if (!_lastDrawRect.Contains(p)
		    || RaiseInputEvent == null
		    || childBlockInput(p, InputEventArgs.Type.ZoomStart))
			return;


		InputEventArgs 	ev;	
		
		ev = new InputEventArgs(InputEventArgs.Type.ZoomStart);
		// Start points are passed on as given, without the y flip applied to p.
		ev.oPoint = fingerPos1;
		ev.dPoint = fingerPos2;
		
		RaiseInputEvent(this,ev);
	}

	public	void	onPinchMoveDetected(Vector2 fingerPos1, Vector2 fingerPos2, float delta)
	{
		if(_useRotation) return;

		Vector2 p = new Vector2(fingerPos1.x, Screen.height - fingerPos1.y);
		if (!_lastDrawRect.Contains(p)
		    || RaiseInputEvent == null)
			return;


		InputEventArgs 	ev;
		InputEventArgs.Type	inputType;

		// Negative delta selects ZoomOut; zero or positive selects ZoomIn, so a delta of 0 is
		// reported as ZoomIn with fDelta 0.
		if (delta < 0)
			inputType = InputEventArgs.Type.ZoomOut;
		else
			inputType = InputEventArgs.Type.ZoomIn;
		
		if(childBlockInput(p, inputType))
			return;
		
		ev = new InputEventArgs(inputType);
		// Here oPoint is the flipped first finger, while dPoint keeps the second finger as given.
		ev.oPoint = p;
		ev.dPoint = fingerPos2;
		ev.fDelta = delta;
		
		RaiseInputEvent(this,ev);
	}
	
	public	void	onPinchEndDetected(Vector2 fingerPos1, Vector2 fingerPos2)
	{
		if(_useRotation) return;

		// Cleared before any early return so the zoom lock is released even when the end lands
		// outside the panel.
		_useZoom = false;

		Vector2 p = new Vector2(fingerPos1.x, Screen.height - fingerPos1.y);
		if (!_lastDrawRect.Contains(p)
		    || RaiseInputEvent == null
		    || childBlockInput(p, InputEventArgs.Type.ZoomEnd))
			return;


		InputEventArgs	ev;
		
		ev = new InputEventArgs(InputEventArgs.Type.ZoomEnd);
		ev.oPoint = fingerPos1;
		ev.dPoint = fingerPos2;

    	RaiseInputEvent(this,ev);
	}

	// Angle Rotation
	public	void	onRotationStartDetected(Vector2 fingerPos1, Vector2 fingerPos2)
	{
		if(_useZoom) return;

		// Set before the hit tests, mirroring onPinchStartDetected, so a rotation started anywhere
		// blocks pinch handling until it ends.
		_useRotation = true;

		Vector2 p = new Vector2(fingerPos1.x, Screen.height - fingerPos1.y);
		if (!_lastDrawRect.Contains(p)
		    || RaiseInputEvent == null
		    || childBlockInput(p, InputEventArgs.Type.RotationStart))
			return;


		InputEventArgs	ev;
		
		ev = new InputEventArgs(InputEventArgs.Type.RotationStart);
		ev.oPoint = fingerPos1;
		ev.dPoint = fingerPos2;
		
    	RaiseInputEvent(this,ev);
	}

	public	void	onRotationMoveDetected(Vector2 fingerPos1, Vector2 fingerPos2, float rotationAngleDelta)
	{
		// A rotation update is dropped while a pinch holds the zoom lock.
		if(_useZoom) return;

		Vector2 p = new Vector2(fingerPos1.x, Screen.height - fingerPos1.y);
		if (!_lastDrawRect.Contains(p)
		    || RaiseInputEvent == null
		    || childBlockInput(p, InputEventArgs.Type.Rotation))
			return;


		InputEventArgs	ev;
		
		ev = new InputEventArgs(InputEventArgs.Type.Rotation);
		ev.oPoint = fingerPos1;
		ev.dPoint = fingerPos2;
		ev.fDelta = rotationAngleDelta;
		
    	RaiseInputEvent(this,ev);
	}
	
	public	void	onRotationEndDetected(Vector2 fingerPos1, Vector2 fingerPos2, float rotationAngleDelta)
	{
		if(_useZoom) return;

		// Released before the hit tests so a rotation ending outside the panel still unlocks pinch
		// handling.
		_useRotation = false;

		Vector2 p = new Vector2(fingerPos1.x, Screen.height - fingerPos1.y);
		if (!_lastDrawRect.Contains(p)
		    || RaiseInputEvent == null
		    || childBlockInput(p, InputEventArgs.Type.RotationEnd))
			return;


		InputEventArgs	ev;
		
		ev = new InputEventArgs(InputEventArgs.Type.RotationEnd);
		ev.oPoint = fingerPos1;
		ev.dPoint = fingerPos2;
		
    	RaiseInputEvent(this,ev);
	}



	public	void	onLongPressDetected(Vector2 fingerPos)
	{

		// Long press is ignored during a pinch or rotation.
		if(_useZoom || _useRotation) return;

		Vector2 p = new Vector2(fingerPos.x, Screen.height - fingerPos.y);
		if (!_lastDrawRect.Contains(p)
		    || RaiseInputEvent == null
		    || childBlockInput(p, InputEventArgs.Type.LongPress))
			return;


		InputEventArgs 	ev;

		ev = new InputEventArgs(InputEventArgs.Type.LongPress);
		ev.oPoint = fingerPos;
		
    	RaiseInputEvent(this,ev);
	}

	public	void	onFingerLongPressDetected(int fingerIndex, Vector2 fingerPos)
	{
		// Only finger index 0 and 2 produce long presses; 0 becomes LongPress and 2 becomes
		// LongPress3. Both are checked against children as LongPress.
		if(fingerIndex != 0 && fingerIndex != 2)
			return;


		Vector2 p = new Vector2(fingerPos.x, Screen.height - fingerPos.y);
		if (!_lastDrawRect.Contains(p)
		    || RaiseInputEvent == null
		    || childBlockInput(p,InputEventArgs.Type.LongPress))
			return;


		InputEventArgs 	ev;
		InputEventArgs.Type	inputType;

		if(fingerIndex == 0)
			inputType = InputEventArgs.Type.LongPress;
		else
			inputType = InputEventArgs.Type.LongPress3;


		ev = new InputEventArgs(inputType);
		ev.oPoint = fingerPos;
		
    	RaiseInputEvent(this,ev);
	}

	/// <summary>
	/// This panel never claims input for its parent; only its children's answers matter, through
	/// childBlockInput.
	/// </summary>
	public bool stopParentInput(InputEventArgs.Type inputType, Vector2 screenInputPosition) {
		return false;
	}

	/// <summary>
	/// Returns the rectangle from the last updateView, not the live model value.
	/// </summary>
	public Rect getDrawRect()
	{
		return _lastDrawRect;
	}

	private void onFullscreenShortcutGUI(MyModel model, MyView view)
	{
       	GUIStyle onOff;
          
        // Style is chosen from the display's fullscreen state for this component.
        if (!model.display.isComponentFullscreen(this)) {
         
            onOff = GUI.skin.GetStyle(SkinIconFullscreenOff);
        } else {
        	onOff = GUI.skin.GetStyle(SkinIconFullscreenOn);
    	}


    	// GUI.Button comes first in the condition so the button is drawn every frame; a click
    	// raises ToggleFullscreen only when no resize is in progress and a subscriber exists.
    	if (GUI.Button(model.display.dynExtendButtonRect, string.Empty, 
    			onOff)
			&& !_viewSizeChanging && RaiseInputEvent != null) {
    		InputEventArgs ev = new InputEventArgs(InputEventArgs.Type.ToggleFullscreen);
			ev.senderComponent = this;
    		RaiseInputEvent(this,ev);
    	}		


	}

	private void onPieMenuShortcutGUI(MyModel model, MyView view)
	{
    	// The button is drawn each call; the click acts only while no pie menu is open.
    	if (GUI.Button(model.display.pieMenuButtonRect, 
    				string.Empty,
    					GUI.skin.GetStyle("pie-menu"))
    	    && !model.pieMenu.oneIsOpen) {

            // The view is given the main menu before the model opens it by name.
            view.pieMenuView.setPieMenu (model.pieMenu.main);
            model.pieMenu.open("main", view);
    	}		


	}


	public	void	onUpdateView(MyModel model, MyView view)
	{

    	// The fullscreen toggle is hidden while a pie menu is open, the market data view is
    	// fullscreen, or the lightbox is open.
    	if(!model.pieMenu.oneIsOpen
    	   && !model.display.isComponentFullscreen(view.marketDataView)
            && !model.lightbox.isOpen) {

    		// RESTORE button for fullscreen
    		onFullscreenShortcutGUI(model,view);
  	
    	}
	}


	public	void	onUpdate(MyModel model)
	{
		// Removals are applied before additions, so a component queued for both in one frame ends
		// up present; one already present is removed and re-added at the end of the list.
		if (_toRemove.Count > 0) {
			foreach(IViewComponent comp in _toRemove) {
				if (_components.Contains(comp))
						_components.Remove(comp);
			}
			_toRemove.Clear();
		}

		// Contains guards against duplicates, so adding the same component twice before an update
		// leaves one entry.
		if(_toAdd.Count > 0) {
			foreach(IViewComponent comp in _toAdd) {
				if (!_components.Contains(comp))
						_components.Add(comp);
			}				
			_toAdd.Clear();
		}

	}

	/// <summary>
	/// Applies one interpolated rectangle from the display's fullscreen transition to the model
	/// field or camera that was registered under request.id, and marks a resize as running.
	/// </summary>
	public	void	onGoToFullscreen(MyModel model, MyModel.Display.FullscreenRequest request)
	{
		if(!_viewSizeChanging)
			_viewSizeChanging = true;


        // Ids below the split point are searched in this chain; any lower id matching none of the
        // named checks ends in the final else and moves the vertical cover-flow preview.
        if (request.id < ListMiddleIdentifier) {
            if (request.id == AlertRectIdentifier) {// alert at top of middle
                model.display.alertRect = request.current;
            } else if (request.id == VideoControllerRectIdentifier) {
                model.display.videoControllerRect = request.current;
            } else if (request.id == AutoXRotateRectIdentifier) {
                model.display.autoXRotationRect = request.current;
            } else if (request.id == AutoYRotateRectIdentifier) {
                model.display.autoYRotationRect = request.current;
            } else if (request.id == CameraRectIdentifier) {
            	model.scene.cameras.setRect(MyModel.Scene.CameraManager.Select.Main, request.current);
            } else if (request.id == Camera2RectIdentifier) {
            	model.scene.cameras.setRect(MyModel.Scene.CameraManager.Select.Secondary, request.current);
            } else if (request.id == CoverFlowRectIdentitfier) {
                model.display.coverFlowSwitchRect = request.current;
            } else if (request.id == DynRectIdentifier) {
                model.display.dynRect = request.current;
            } else if (request.id == DynTopRectIdentifier) { // top rect middle + descr right
                    // The data column is moved to start at dynRect's right edge, read as it stands
                    // now, so it follows the last dynRect value written by the DynRect request.
                    // Its y, width and height are kept.
                    model.display.dataMiddleRect 
                    = new Rect (model.display.dynRect.xMax,
                                model.display.dataMiddleRect.y,
                                model.display.dataMiddleRect.width,
                                model.display.dataMiddleRect.height);
                model.display.dynTopRect = request.current;
                
                // The HTML renderer is given the new x, and its own y and width are passed back
                // unchanged, so only its horizontal position moves.
                HtmlBehaviour hb 
                    = model.scene.textDisplayer.GetComponent<TextDisplayer>()
                        ._textRenderer.GetComponent<HtmlBehaviour>();

                if (hb) {
                    hb.setViewRect ((int)model.display.dataMiddleRect.x,
                                    hb.y,
                                    hb.width);
                    
                }
            } else if (request.id == DataRectIdentifier) {
                model.display.dataRect = request.current;
            } else if (request.id == DynMiddleHDRectIdentifier) {
                model.display.dynMiddleHDRect = request.current;
            } else if (request.id == DynButtonMiddleHDRectIdentifier) {
                model.display.dynButtonMiddleHDRect = request.current;
            } else if (request.id == CoverFlowHRectIdentitfier) {
                model.display.coverFlowHorizontalPreviewRect = request.current;
            } else {
                // Catches CoverFlowVRectIdentitfier and any other id below the split point not
                // matched above.
                model.display.coverFlowVerticalPreviewRect = request.current; 
            }


        } else {
            if (request.id == PieMenuRectIdentifier) {
                model.display.pieMenuRect = request.current;
                // Pie menu centre is recomputed from the new rect; for example x 100, y 50, width
                // 200, height 100 gives (200,100).
                model.display.pieMenuCenter 
                    = new Vector2 (request.current.x + request.current.width/2,
                                   request.current.y + request.current.height/2);
            } else if (request.id == PieMenuItemRectIdentifier) {
                model.display.pieMenuItemRect = request.current;
            } else if (request.id == PieMenuItemLargeRectIdentifier) {
                model.display.pieMenuItemLargeRect = request.current;
            } else if (request.id == PovListIdentifier) {
                model.display.povListFirstButtonRect = request.current;
            } else if (request.id == ResetRectIdentifier) {
                model.display.povResetButtonRect = request.current;
            } else if (request.id == SceneSwitchIdentifier) {
                model.display.sceneSwitchButtonRect = request.current;
            } else if (request.id == ToolsRectIdentifier) {
                model.display.dynBottomRect = request.current;
            } else if (request.id == ToggleFullscreen) {
                model.display.dynExtendButtonRect = request.current;
            } else if (request.id == TriggerRectIdentifier) {
                model.display.triggerButtonRect = request.current;
            } else {
                // Ids at or above the split point that match none of the names above, such as
                // VideoRectIdentifier, resize the scene's GUITexture: x is pinned to 0, y and
                // width are copied, and height is the rect's height minus 2.
                GUITexture t;
                if (t = (GUITexture)model.scene.getComponent("GUITexture")) {
                    t.pixelInset
                        = new Rect (0.0f,
                                    request.current.y,
                                    request.current.width,
                                    request.current.height - 2);

                }
            }
        }
	}

	/// <summary>
	/// Same dispatch as onGoToFullscreen, applied while the rects travel back to their normal
	/// bounds, so both chains must be edited together.
	/// </summary>
	public	void	onGoToUnfullscreen(MyModel model, MyModel.Display.FullscreenRequest request)
	{
		if(!_viewSizeChanging)
			_viewSizeChanging = true;


        // Ids below the split point; the final else again catches the vertical cover-flow preview
        // and any unmatched lower id.
        if (request.id < ListMiddleIdentifier) {
            if (request.id == AlertRectIdentifier) {// alert at top of middle
                model.display.alertRect = request.current;
            } else if (request.id == VideoControllerRectIdentifier) {
                model.display.videoControllerRect = request.current;
            } else if (request.id == AutoXRotateRectIdentifier) {
                model.display.autoXRotationRect = request.current;
            } else if (request.id == AutoYRotateRectIdentifier) {
                model.display.autoYRotationRect = request.current;
            } else if (request.id == CameraRectIdentifier) {
            	model.scene.cameras.setRect(MyModel.Scene.CameraManager.Select.Main, request.current);
            } else if (request.id == Camera2RectIdentifier) {
            	model.scene.cameras.setRect(MyModel.Scene.CameraManager.Select.Secondary, request.current);
            } else if (request.id == CoverFlowRectIdentitfier) {
                model.display.coverFlowSwitchRect = request.current;
            } else if (request.id == DynRectIdentifier) {
                model.display.dynRect = request.current;
            } else if (request.id == DynTopRectIdentifier) {
                    model.display.dataMiddleRect 
                    = new Rect (model.display.dynRect.xMax,
                                model.display.dataMiddleRect.y,
                                model.display.dataMiddleRect.width,
                                model.display.dataMiddleRect.height);
                model.display.dynTopRect = request.current;

                HtmlBehaviour hb 
                    = model.scene.textDisplayer.GetComponent<TextDisplayer>()
                        ._textRenderer.GetComponent<HtmlBehaviour>();

                if (hb) {
                    hb.setViewRect ((int)model.display.dataMiddleRect.x,
                                    hb.y,
                                    hb.width);
                    
                }

            } else if (request.id == DataRectIdentifier) {
                model.display.dataRect = request.current;
            } else if (request.id == DynMiddleHDRectIdentifier) {
                model.display.dynMiddleHDRect = request.current;
            } else if (request.id == DynButtonMiddleHDRectIdentifier) {
                model.display.dynButtonMiddleHDRect = request.current;
            } else if (request.id == CoverFlowHRectIdentitfier) {
                model.display.coverFlowHorizontalPreviewRect = request.current;
            } else {
                model.display.coverFlowVerticalPreviewRect = request.current; 
            }

        } else {
            if (request.id == PieMenuRectIdentifier) {
                model.display.pieMenuRect = request.current;
                model.display.pieMenuCenter 
                    = new Vector2 (request.current.x + request.current.width/2,
                                   request.current.y + request.current.height/2);
            } else if (request.id == PieMenuItemRectIdentifier) {
                model.display.pieMenuItemRect = request.current;
            } else if (request.id == PieMenuItemLargeRectIdentifier) {
                model.display.pieMenuItemLargeRect = request.current;
            } else if (request.id == PovListIdentifier) {
                model.display.povListFirstButtonRect = request.current;
            } else if (request.id == ResetRectIdentifier) {
                model.display.povResetButtonRect = request.current;
            } else if (request.id == SceneSwitchIdentifier) {
                model.display.sceneSwitchButtonRect = request.current;
            } else if (request.id == ToolsRectIdentifier) {
                model.display.dynBottomRect = request.current;
            } else if (request.id == ToggleFullscreen) {
                model.display.dynExtendButtonRect = request.current;
            } else if (request.id == TriggerRectIdentifier) {
                model.display.triggerButtonRect = request.current;
            } else {
                GUITexture t;
                if (t = (GUITexture)model.scene.getComponent("GUITexture")) {
                    t.pixelInset
                        = new Rect (0.0f,
                                    request.current.y,
                                    request.current.width,
                                    request.current.height - 2);

                }
            }
        }
	}

    /// <summary>
    /// Ends the resize state and re-enables the toggle button.
    /// </summary>
    public void onFullscreenRequestComplete (MyModel model, MyModel.Display.FullscreenRequest request) {
        _viewSizeChanging = false;
    }

    /// <summary>
    /// Draws the panel's own controls first, then each child, and only then records dynRect as the
    /// hit-test area for the input handlers.
    /// </summary>
    public void updateView(MyModel model, MyView view) {
    	onUpdateView(model, view);
		
		foreach(IViewComponent component in _components) {
			component.updateView(model, view);
		}

		_lastDrawRect = model.display.dynRect;
    }

    /// <summary>
    /// Pending additions and removals are applied before the children run, so a component added
    /// during the previous frame is updated in this frame.
    /// </summary>
    public void update(MyModel model) {
    	onUpdate(model);
		
		foreach(IViewComponent component in _components)
		{
			component.update(model);
		}

    }
   
	/// <summary>
	/// Queued, not applied: the component joins _components at the next update.
	/// </summary>
	public void add(IViewComponent component) {
		_toAdd.Add(component);
	}
	
	public void remove(IViewComponent component) {
		_toRemove.Add(component);
	}
	
	/// <summary>
	/// Clears the live list at once but leaves the pending queues, so components already queued
	/// with add still join at the next update.
	/// </summary>
	public void removeAll() {
		_components.Clear();
	}
}
