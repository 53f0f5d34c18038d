/*
 * Keeps the display's layout rectangles, sizes and GUI skin, plus a list of fullscreen requests
 * that move view components between a normal rect and a fullscreen rect. A FullscreenRequest is
 * added through listFullscreenRequest and is found by its component and id. setInRect and
 * setOutRect change a request's endpoints; setIn or setOut then sets its current rect and mode and
 * calls back the component. Each request holds two hashtables of tween parameters whose from/to
 * entries mirror inRect and outRect. The rect setters rewrite those entries because Rect is a
 * value type, so the tables hold copies. A list-mode request points instead at one slot of shared
 * source and destination rect lists, and onUpdateList writes back into that slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class MyModel {
	
	public partial class Display {
		
		#region methods
		
		/// <summary>
		/// True only while the component is in _listFullscreenComponent; setIn and setOut report
		/// their change for the component through setIsComponentFullscreen.
		/// </summary>
		public bool isComponentFullscreen (IViewComponent component) {
			return _listFullscreenComponent.Contains(component);
		}
		
		/// <summary>
		/// Finds the first request registered for this component and id; with no match nothing
		/// happens. current and mode are set before onGoToFullscreen runs, so the component
		/// receives the request already in its In state, with current equal to inRect (which
		/// setInRect may have changed).
		/// </summary>
		public void setIn (MyModel model, IViewComponent component, int id) {
			FullscreenRequest request = _listFullscreenRq.Find(r => r.component == component && r.id == id);
			if (request != null) {
				request.current = request.inRect;
				request.mode = FullscreenRequest.Mode.In;
				request.component.onGoToFullscreen(model, request);
				setIsComponentFullscreen(request.component,true);
			}
		}
		
		/// <summary>
		/// Mirror of setIn: the first matching request gets current = outRect and mode Out before
		/// onGoToUnfullscreen, then the component is reported as not fullscreen. Unknown
		/// component/id pairs are ignored.
		/// </summary>
		public void setOut (MyModel model, IViewComponent component, int id) {
			FullscreenRequest request = _listFullscreenRq.Find(r => r.component == component && r.id == id);
			if (request != null) {
				request.current = request.outRect;
				request.mode = FullscreenRequest.Mode.Out;
				request.component.onGoToUnfullscreen(model, request);
				setIsComponentFullscreen(request.component,false);
			}
		}
		
		/// <summary>
		/// Updates every request matching the component and id, not just the first. Because Rect is
		/// a value type, the hashtables hold their own copies, so after inRect changes the in
		/// tween's "to" and the out tween's "from" must be rewritten; otherwise both tweens keep
		/// the old rect.
		/// </summary>
		public void setInRect (IViewComponent component, int id, Rect newRect) {
			foreach (FullscreenRequest request in _listFullscreenRq) {
				if (request.component == component && request.id == id) {
					request.inRect = new Rect(newRect);
					request.inHt["to"] = request.inRect;
					request.outHt["from"] = request.inRect;
				}
			}
		}
		
		/// <summary>
		/// Same for the normal rect: outRect becomes the out tween's target and the in tween's
		/// start point, so both directions of the transition share one pair of endpoints.
		/// </summary>
		public void setOutRect (IViewComponent component, int id, Rect newRect) {
			foreach (FullscreenRequest request in _listFullscreenRq) {
				if (request.component == component && request.id == id) {
					request.outRect = new Rect(newRect);
					request.outHt["to"] = request.outRect;
					request.inHt["from"] = request.outRect;
				}
			}
		}
		
		/// <summary>
		/// Toggles the mode of the first matching request and returns its srcRect, which setInRect
		/// and setOutRect leave alone. Out becomes In; In and None both become Out. With no match
		/// the result is a zero Rect (0,0,0,0) and no mode changes.
		/// </summary>
		public Rect resetOriginalRect (IViewComponent component, int id) {
			foreach (FullscreenRequest request in _listFullscreenRq) {
				if (request.component == component && request.id == id) {
					if (request.mode == FullscreenRequest.Mode.Out)
						request.mode = FullscreenRequest.Mode.In;
					else
						request.mode = FullscreenRequest.Mode.Out;
					return request.srcRect;
				}
			}
			return new Rect();
		}
		#endregion
		
		#region accessors
				
			public Rect alertRect {
				get {return _alertRect;}
				set {_alertRect = value;}
			}
			
			public Rect alertFullscreenRect {
				get {return _alertFullscreenRect;}
				set {_alertFullscreenRect = value;}
			}
			
			public Rect autoXRotationRect {
				get {return _autoXRotationRect;}
				set {_autoXRotationRect = value;}
			}
			
			public Rect autoYRotationRect {
				get {return _autoYRotationRect;}
				set {_autoYRotationRect = value;}
			}
			
			public Rect autoXRotationFullRect {
				get {return _autoXRotationFullRect;}
				set {_autoXRotationFullRect = value;}
			}
			
			public Rect autoYRotationFullRect {
				get {return _autoYRotationFullRect;}
				set {_autoYRotationFullRect = value;}
			}
			
			public Rect animationControllerRect {
				get {return _animationControllerRect;}
				set {_animationControllerRect = value;}
			}
			
			public Rect coverFullRect {
				get;
				set;
			}
			
			public Rect coverRect {
				get {return _coverRect;}
				set {_coverRect = value;}
			}
			
			public Rect coverTopRect {
				get {return _coverTopRect;}
				set {_coverTopRect = value;}
			}
			
			public Rect coverStartRect {
				get {return _coverStartRect;}
				set {_coverStartRect = value;}
			}
			
			public Vector2 coverItemSize {
				get {return _coverItemSize;}
				set {_coverItemSize = value;}
			}
			
			public Rect cameraRect {
				get {return _cameraRect;}
				set {_cameraRect = value;}
			}
			
			public Rect camera2Rect {
				get {return _camera2Rect;}
				set {_camera2Rect = value;}
			}
			
			public Rect dynExtendButtonRect {
				get;
				set;
			}
			
			public Rect dynExtendButtonFullscreenRect {
				get;
				set;
			}
			
			public Rect dynRect {
				get {return _dynRect;}
				set {_dynRect = value;}
			}
			
			public Rect dynFullScreenRect {
				get {return _dynFullScreenRect;}
				set {_dynFullScreenRect = value;}
			}
			
			public Rect dynMiddleHDRect {
				get {return _dynMiddleHDRect;}
				set {_dynMiddleHDRect = value;}
			}
			
			public Rect dynButtonMiddleHDRect {
				get;
				set;
			}
			
			public Rect dynMiddleHDFullscreenRect {
				get {return _dynMiddleHDFullscreenRect;}
				set {_dynMiddleHDFullscreenRect = value;}
			}
			
			public Rect dynButtonMiddleHDFullscreenRect {
				get;
				set;
			}
	
			public Rect dynMiddleHDAreaRect {
				get {return _dynMiddleHDAreaRect;}
				set {_dynMiddleHDAreaRect = value;}
			}
				
			public Rect dynTopRect {
				get {return _dynTopRect;}
				set {_dynTopRect = value;}
			}
			
			public Rect dynTopFullscreenRect {
				get {return _dynTopFullscreenRect;}
				set {_dynTopFullscreenRect = value;}
			}
			
			public Rect dynBottomRect {
				get {return _dynBottomRect;}
				set {_dynBottomRect = value;}
			}
			
			public Rect dynBottomFullscreenRect {
				get {return _dynBottomFullscreenRect;}
				set {_dynBottomFullscreenRect = value;}
			}
			
			public Rect dynBottomAreaRect {
				get {return _dynBottomAreaRect;}
				set {_dynBottomAreaRect = value;}
			}
			
			public Rect homeButtonRect {
				get {return _homeButtonRect;}
				set {_homeButtonRect = value;}
			}
			
			public Rect hotspotRect {
				get;
				set;
			}
			
			public Rect hotspotFullscreenRect {
				get;
				set;
			}
		
			public Rect hotspotSwitchTitleRect {
				get;
				set;
			}
			
			public Vector2 hotspotSwitchSize {
				get;
				set;
			}
			
			public Rect hotspotSwitchRect {
				get;
				set;
			}
			
			public Rect hotspotSwitchFullscreenRect {
				get;
				set;
			}
			
			public Rect legendRect {
				get {return _legendRect;}
				set {_legendRect = value;}
			}
			
			public Rect legendFullRect {
				get {return _legendFullRect;}
				set {_legendFullRect = value;}
			}
			
			public Rect legendItemRect {
				get {return _legendItemRect;}
				set {_legendItemRect = value;}
			}
			
			public Rect legendSwitchRect {
				get {return _legendSwitchRect;}
				set {_legendSwitchRect = value;}
			}
			
			public float legendLabelSize {
				get {return _legendLabelSize;}
				set {_legendLabelSize = value;}
			}
			
			public Rect legendButtonRect {
				get {return _legendButtonRect;}
				set {_legendButtonRect = value;}
			}
			
			public Rect loadingRect {
				get {return _loadingRect;}
				set {_loadingRect = value;}
			}
			
			public Rect loadingFullscreenRect {
				get;
				set;
			}
			
			/// <summary>
			/// Returns the stored list itself, so callers add or edit video rects in place; there
			/// is no setter.
			/// </summary>
			public List<Rect> listVideoRect {
				get {return _listVideoRect;}
			}
			
			public List<Rect> listVideoFullscreenRect {
				get {return _listVideoFullscreenRect;}
			}
			
			public Rect dataExtendButtonRect {
				get;
				set;
			}
			
			public Rect dataExtendButtonFullscreenRect {
				get;
				set;
			}
				
			public Rect dataRect {
				get {return _dataRect;}
				set {_dataRect = value;}
			}
			
			public Rect dataTopRect {
				get {return _dataTopRect;}
				set {_dataTopRect = value;}
			}
			
			public Rect dataTopFullscreenRect {
				get {return _dataTopFullscreenRect;}
				set {_dataTopFullscreenRect = value;}
			}
			
			public Rect dataTopAreaRect {
				get {return _dataTopAreaRect;}
				set {_dataTopAreaRect = value;}
			}
			
			public Rect dataMiddleRect {
				get {return _dataMiddleRect;}
				set {_dataMiddleRect = value;}
			}
			
			public Rect dataMiddleFullscreenRect {
				get {return _dataMiddleFullscreenRect;}
				set {_dataMiddleFullscreenRect = value;}
			}
			
			public Rect dataMiddleAreaRect {
				get {return _dataMiddleAreaRect;}
				set {_dataMiddleAreaRect = value;}
			}
			
			public Rect dataBottomRect {
				get {return _dataBottomRect;}
				set {_dataBottomRect = value;}
			}
			
			public Rect dataBottomFullscreenRect {
				get {return _dataBottomFullscreenRect;}
				set {_dataBottomFullscreenRect = value;}
			}
			
			public Rect dataBottomAreaRect {
				get {return _dataBottomAreaRect;}
				set {_dataBottomAreaRect = value;}
			}
			
			public Rect dataImageAreaRect {
				get {return _dataImageAreaRect;}
				set {_dataImageAreaRect = value;}
			}
			
			public Rect dataTitlePreviewRect {
				get {return _dataTitlePreviewRect;}
				set {_dataTitlePreviewRect = value;}
			}
			
			public Rect dataTitlePreviewFullRect {
				get {return _dataTitlePreviewFullRect;}
				set {_dataTitlePreviewFullRect = value;}
			}
			
			public Rect fullscreenRect {
				get {return _fullScreenRect;}
				set {_fullScreenRect = value;}
			}
			
			public Vector2 fullscreenButtonSize {
				get {return _fullScreenButtonSize;}
				set {_fullScreenButtonSize = value;}
			}
			
			public Rect pieMenuRect {
				get {return _pieMenuRect;}
				set {_pieMenuRect = value;}
			}
			
			public Rect pieMenuRect2 {
				get {return _pieMenuRect2;}
				set {_pieMenuRect2 = value;}
			}
			
			public Rect pieMenuFullscreenRect {
				get {return _pieMenuFullscreenRect;}
				set {_pieMenuFullscreenRect = value;}
			}
			
			public Vector2 pieMenuCenter {
				get {return _pieMenuCenter;}
				set {_pieMenuCenter = value;}
			}
			
			public Vector2 pieMenuItemSize {
				get {return _pieMenuItemSize;}
				set {_pieMenuItemSize = value;}
			}
			
			public Rect pieMenuItemRect {
				get {return _pieMenuItemRect;}
				set {_pieMenuItemRect = value;}
			}
			
			public Rect pieMenuItemLargeRect {
				get {return _pieMenuItemLargeRect;}
				set {_pieMenuItemLargeRect = value;}
			}
			
			public Rect pieMenuItemFullscreenRect {
				get {return _pieMenuItemFullscreenRect;}
				set {_pieMenuItemFullscreenRect = value;}
			}
			
			public Rect pieMenuItemFullscreenLargeRect {
				get {return _pieMenuItemFullscreenLargeRect;}
				set {_pieMenuItemFullscreenLargeRect = value;}
			}
			
			public Vector2 pieMenuWidgetSize {
				get {return _pieMenuWidgetSize;}
				set {_pieMenuWidgetSize = value;}
			}
			
			public Rect pieMenuButtonRect {
				get {return _pieMenuButtonRect;}
				set {_pieMenuButtonRect = value;}
			}
			
			public Vector2 popupWindowSize {
				get {return _popupWindowSize;}
				set {_popupWindowSize = value;}
			}
			
			public Vector2 popupWindowDecal {
				get {return _popupWindowDecal;}
				set {_popupWindowDecal = value;}
			}
			
			public Vector2 popupWindowLineBlockSize {
				get{return _popupWindowLineBlockSize;}
				set {_popupWindowLineBlockSize = value;}
			}
			
			public Vector2 popupWindowRectBlockSize {
				get{return _popupWindowRectBlockSize;}
				set {_popupWindowRectBlockSize = value;}
			}
			
			public Rect povResetButtonRect {
				get {return _povResetButtonRect;}
				set {_povResetButtonRect = value;}
			}
			
			public Rect povResetFullscreenButtonRect {
				get {return _povResetFullscreenButtonRect;}
				set {_povResetFullscreenButtonRect = value;}
			}
			
			public Rect triggerButtonRect {
				get {return _triggerButtonRect;}
				set {_triggerButtonRect = value;}
			}
			
			public Rect triggerFullscreenButtonRect {
				get {return _triggerFullscreenButtonRect;}
				set {_triggerFullscreenButtonRect = value;}
			}
			
			public Rect dataConnectionLeftRect {
				get {return _dataConnectionLeftRect;}
				set {_dataConnectionLeftRect = value;}
			}
			
			public Rect dataConnectionMiddleRect {
				get {return _dataConnectionMiddleRect;}
				set {_dataConnectionMiddleRect = value;}
			}
			
			public Rect dataConnectionRightRect {
				get {return _dataConnectionRightRect;}
				set {_dataConnectionRightRect = value;}
			}
			
			public Rect qcmDisplayRect {
				get {return _qcmDisplayRect;}
				set {_qcmDisplayRect = value;}
			}
			
			public Rect qcmDisplayFullscreenRect {
				get {return _qcmDisplayFullscreenRect;}
				set {_qcmDisplayFullscreenRect = value;}
			}
			
			public Vector2 qcmProgressItemSize {
				get {return _qcmProgressItemSize;}
				set {_qcmProgressItemSize = value;}
			}
			
			public Rect sceneSwitchButtonRect {
				get {return _sceneSwitchButtonRect;}
				set {_sceneSwitchButtonRect = value;}
			}
			
			public Rect sceneSwitchButtonFullRect {
				get {return _sceneSwitchButtonFullRect;}
				set {_sceneSwitchButtonFullRect = value;}
			}
			
			public Rect videoControllerSizeRect {
				get {return _videoControllerSizeRect;}
				set {_videoControllerSizeRect = value;}
			}
						
			public Rect videoControllerRect {
				get {return _videoControllerRect;}
				set {_videoControllerRect = value;}
			}
			
			public Rect videoControllerFullRect {
				get {return _videoControllerFullRect;}
				set {_videoControllerFullRect = value;}
			}
		
			public Vector2 screen {
				get {return _screenSize;}
				set {_screenSize = value;}
			}
			
			public GUISkin mainGUISkin {
				get {return _mainGUISKin;}
				set {_mainGUISKin = value;}
			}
			
			public Rect coverFlowVerticalPreviewRect {
				get;
				set;
			}
			
			public Rect coverFlowVerticalPreviewFullscreenRect {
				get;
				set;
			}
			
			public Rect coverFlowHorizontalPreviewRect {
				get;
				set;
			}
			
			public Rect coverFlowHorizontalPreviewFullscreenRect {
				get;
				set;
			}
			
			public Rect coverFlowSwitchTitleRect {
				get;
				set;
			}
			
			public Rect coverFlowSwitchRect {
				get;
				set;
			}
			
			public Rect coverFlowSwitchFullscreenRect {
				get;
				set;
			}
			
			/// <summary>
			/// The live request list that setIn, setOut, setInRect, setOutRect and
			/// resetOriginalRect search; a request is reachable by those methods only once added
			/// here.
			/// </summary>
			public List<FullscreenRequest> listFullscreenRequest {
				get {return _listFullscreenRq;}
			}
			
			public Rect dynConstRect {
				get;
				set;
			}
			
			public Vector2 legendExtendSize {
				get;
				set;
			}
			
			public Rect logoRect {
				get;
				set;
			}
			
			public Rect navRect {
				get;
				set;
			}
			
			public Rect searchToolRect {
				get;
				set;
			}
			
			public Rect povListFirstButtonRect {
				get;
				set;
			}
			
			public Rect povListFirstFullscreenButtonRect {
				get;
				set;
			}
			
			public Vector2 povButtonSize {
				get;
				set;
			}
				
			public Vector2 povListButtonPadding {
				get;
				set;
			}
			
			public Vector2 switcherSize {
				get;
				set;
			}
			
			public Rect verticalSeparatorRect {
				get;
				set;
			}
		#endregion
		
		#region child classes
		
		/// <summary>
		/// One fullscreen transition: the component (or list slot) it moves, the two endpoint
		/// rects, the rect currently shown, the duration, and prepared tween parameter tables for
		/// each direction.
		/// </summary>
		public class FullscreenRequest {
#region properties
			
			private Mode _mode;
			private int _id;
			/// <summary>
			/// -1 in component mode; in list mode the index into both srcListRect and destListRect.
			/// </summary>
			private int _itemId;
			private Rect _srcRect;
			private Rect _destRect;
			private Rect _inRect;
			private Rect _outRect;
			/// <summary>
			/// Set by Display.setIn and setOut to inRect or outRect, and read by onUpdateList to
			/// write back into the source list.
			/// </summary>
			private Rect _current;
			private float _timer;
			private GameObject _tweenGameObject;
			/// <summary>
			/// Tween parameters for going fullscreen: from/to rects, time, and callback names
			/// onStart, onUpdate and onComplete with null targets. The out table has the same keys.
			/// </summary>
			private Hashtable _inModeHashtable;
			private Hashtable _outModeHashtable;
			private List<Rect> _srcListRect; 
			private List<Rect> _destListRect;
			private IViewComponent _component;
#endregion
			
			/// <summary>
			/// Component mode: inRect copies dest and outRect copies src, so the in tween runs from
			/// src to dest and the out tween runs back to src. Example: src (0,0,200,100), dest
			/// (0,0,800,600) and t 0.5 give inHt from (0,0,200,100) to (0,0,800,600) over 0.5.
			/// </summary>
			public FullscreenRequest (IViewComponent comp, int identifier, Rect src, Rect dest, float t) {
				_mode = Mode.None;
				_id = identifier;
				_itemId = -1;
				_component = comp;
				_srcRect = src;
				_destRect = dest;
				_inRect = new Rect(_destRect);
				_outRect = new Rect(_srcRect);
				// Zero rect until setIn or setOut assigns inRect or outRect.
				_current = new Rect();
				_timer = t;
				_tweenGameObject = null;
				_srcListRect = null;
				_destListRect = null;
				_inModeHashtable = new Hashtable();
				_inModeHashtable.Add("from", _srcRect);
				_inModeHashtable.Add("to", _inRect);
				_inModeHashtable.Add("time", t);
				_inModeHashtable.Add("onstart", "onStart");
				_inModeHashtable.Add("onstarttarget", null);
				_inModeHashtable.Add("onupdate", "onUpdate");
				_inModeHashtable.Add("onupdatetarget", null);
				_inModeHashtable.Add("oncomplete", "onComplete");
				_inModeHashtable.Add("oncompletetarget", null);
				_outModeHashtable = new Hashtable();
				// The out tween's start is left null here; setInRect fills it with inRect.
				_outModeHashtable.Add("from", null);
				_outModeHashtable.Add("to", _outRect);
				_outModeHashtable.Add("time", t);
				_outModeHashtable.Add("onstart", "onStart");
				_outModeHashtable.Add("onstarttarget", null);
				_outModeHashtable.Add("onupdate", "onUpdate");
				_outModeHashtable.Add("onupdatetarget", null);
				_outModeHashtable.Add("oncomplete", "onComplete");
				_outModeHashtable.Add("oncompletetarget", null);
			}
			
			
			/// <summary>
			/// List mode: there is no component, and itemId selects the slot in both lists; an
			/// itemId outside either list throws ArgumentOutOfRangeException here. The lists are
			/// kept by reference, not copied, so onUpdateList changes are seen by their owner.
			/// srcRect and destRect stay zero.
			/// </summary>
			public FullscreenRequest (int identifier, int itemId, List<Rect> srcList, List<Rect> destList, float t) {
				_mode = Mode.None;
				_id = identifier;
				_itemId = itemId;
				_component = null;
				_srcRect = new Rect();
				_destRect = new Rect();
				_inRect = new Rect(destList[_itemId]);
				_outRect = new Rect(srcList[_itemId]);
				_current = new Rect();
				_timer = t;
				_tweenGameObject = null;
				_srcListRect = srcList;
				_destListRect = destList;
				_inModeHashtable = new Hashtable();
				// Boxes the slot's current value; later writes to srcList[itemId] don't move this
				// start point.
				_inModeHashtable.Add("from", _srcListRect[_itemId]);
				_inModeHashtable.Add("to", _inRect);
				_inModeHashtable.Add("time", t);
				_inModeHashtable.Add("onstart", "onStart");
				_inModeHashtable.Add("onstarttarget", null);
				_inModeHashtable.Add("onupdate", "onUpdate");
				_inModeHashtable.Add("onupdatetarget", null);
				_inModeHashtable.Add("oncomplete", "onComplete");
				_inModeHashtable.Add("oncompletetarget", null);
				_outModeHashtable = new Hashtable();
				_outModeHashtable.Add("from", null);
				_outModeHashtable.Add("to", _outRect);
				_outModeHashtable.Add("time", t);
				_outModeHashtable.Add("onstart", "onStart");
				_outModeHashtable.Add("onstarttarget", null);
				_outModeHashtable.Add("onupdate", "onUpdate");
				_outModeHashtable.Add("onupdatetarget", null);
				_outModeHashtable.Add("oncomplete", "onComplete");
				_outModeHashtable.Add("oncompletetarget", null);
			}
			
			
			/// <summary>
			/// Copies the given request's current rect into this request's own slot of the source
			/// list, chosen by this request's itemId. Needs list mode: after the component
			/// constructor _srcListRect is null and this throws NullReferenceException.
			/// </summary>
			public void onUpdateList (FullscreenRequest request) {
				_srcListRect[_itemId] = request.current;
			}
			
			/// <summary>
			/// True only when both lists are set, as after the list constructor; this tells
			/// list-mode requests apart from component ones.
			/// </summary>
			public bool containsList () {
				return (_srcListRect != null && _destListRect != null);
			}
			
			#region accessors
				
				public Mode mode {
					get {return _mode;}
					set {_mode = value;}
				}
				
				public int id {
					get {return _id;}
					set {_id = value;}
				}
				
				public int itemId {
					get {return _itemId;}
					set {_itemId = value;}
				}
				
				/// <summary>
				/// Changing srcRect or destRect afterwards leaves inRect, outRect and both
				/// hashtables as they were; resetOriginalRect returns srcRect.
				/// </summary>
				public Rect srcRect {
					get {return _srcRect;}
					set {_srcRect = value;}
				}
				
				public Rect destRect {
					get {return _destRect;}
					set {_destRect = value;}
				}
				
				/// <summary>
				/// Setting inRect or outRect directly doesn't update inHt or outHt; setInRect and
				/// setOutRect on Display update both.
				/// </summary>
				public Rect inRect {
					get {return _inRect;}
					set {_inRect = value;}
				}
				
				public Rect outRect {
					get {return _outRect;}
					set {_outRect = value;}
				}
				
				public Rect current {
					get {return _current;}
					set {_current = value;}
				}
				
				/// <summary>
				/// The duration was also copied into the "time" entries of both hashtables at
				/// construction; setting timer doesn't change them.
				/// </summary>
				public float timer {
					get {return _timer;}
					set {_timer = value;}
				}
				
				public GameObject tweenGameObject {
					get {return _tweenGameObject;}
					set {_tweenGameObject = value;}
				}
				
				/// <summary>
				/// Returns the live table, which Display.setInRect and setOutRect edit in place;
				/// there is no setter.
				/// </summary>
				public Hashtable inHt {
					get {return _inModeHashtable;}
				}
				
				public Hashtable outHt {
					get {return _outModeHashtable;}
				}
				
				/// <summary>
				/// containsList becomes true once both lists are non-null; onUpdateList indexes
				/// srcListRect with itemId, so itemId must stay in range.
				/// </summary>
				public List<Rect> srcListRect {
					get {return _srcListRect;}
					set {_srcListRect = value;}
				}
				
				public List<Rect> destListRect {
					get {return _destListRect;}
					set {_destListRect = value;}
				}
				
				/// <summary>
				/// Null for list-mode requests; Display.setIn and setOut call onGoToFullscreen and
				/// onGoToUnfullscreen on it.
				/// </summary>
				public IViewComponent component {
					get {return _component;}
					set {_component = value;}
				}
			
			#endregion
			
			#region child classes
			
			/// <summary>
			/// None until the first setIn, setOut or resetOriginalRect; resetOriginalRect treats
			/// None like In and switches it to Out.
			/// </summary>
			public enum Mode {
				None,
				In,
				Out
			}
			#endregion
		}
		#endregion
	}
}
