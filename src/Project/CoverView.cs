/*
 * Draws a horizontally scrollable strip of cover frames from the model's cover list, with an
 * optional background texture, and turns taps, drags and clicks into input and logic events. Drag
 * callbacks record where a drag began and feed horizontal movement into a DragableList whose
 * globalDrag becomes the scroll offset. onUpdateView lays the strip out with Unity's
 * immediate-mode GUI and sends goNextFrame when an item or the start button was clicked. onUpdate
 * then clears that request, handles a swipe request, finishes the drag state and steps the drag
 * list, so a click seen while drawing must be acted on before the next onUpdate.
 */
using UnityEngine;
using System.Collections.Generic;

public class CoverView : IViewComponent {

	private MyModel _model;
	private DragableList _itemDragList;
	/// <summary>
	/// Frame to open. It is -1 when there is no request, set from a clicked item's first connection
	/// while drawing, and reset on every onUpdate; only values above zero are acted on.
	/// </summary>
	private int _requestFrameId;

	/* skins */
	private const string	SkinBackground	= "cover-background";
	private const string	SkinItem	= "cover-item";

	private Texture _mainTexture;

	/// <summary>
	/// Sum of horizontal movement over one drag, compared against a sixth of the draw width when
	/// the drag ends.
	/// </summary>
	private float _dragDelta;
	private bool _dragStart;
	/// <summary>
	/// Set when the drag began inside coverRect, so only such drags scroll the items.
	/// </summary>
	private bool _checkItemsDrag;
	/// <summary>
	/// Set when the drag began inside coverTopRect, which arms the swipe-to-next gesture.
	/// </summary>
	private bool _checkForStart;

	/// <summary>
	/// _dragStart stays true until the onUpdate after onDragEndDetected, and while it is true
	/// onUpdateView ignores item clicks.
	/// </summary>
	private bool _dragEnded;
	private bool _dragRequestNext;
	/// <summary>
	/// Before the first draw this is a zero rect, which contains no point, so every tap and drag is
	/// rejected until onUpdateView has run.
	/// </summary>
	private Rect _lastDrawRect;
	private Vector2 _scroll;

	// to use if we had composited components
	private List<IViewComponent> _components;

	#region CONSTRUCTOR
	public CoverView(MyModel model)
	{
		_model = model;
		_requestFrameId = -1;
		_mainTexture = null;
		_checkForStart = false;
		_checkItemsDrag = false;
		_dragDelta = 0.0f;
		_dragStart = false;
		_dragEnded = false;
		_dragRequestNext = false;
		// No magnetism, and globalDrag is kept between -max and 0; no rects are built here, and
		// max is replaced on every draw.
		_itemDragList = new DragableList(false, true);
		_itemDragList.init(false, default(Vector2), default(Vector2), 0, 0);
		_components	= new List<IViewComponent>();
	}
	#endregion //CONSTRUCTOR

#region INPUT
	#region EVENTS
////////////////////////////////////
// SENDS
////////////////////////////////////
	public event System.EventHandler<LogicEventArgs> RaiseLogicEvent;
	public event System.EventHandler<InputEventArgs> RaiseInputEvent;

////////////////////////////////////
// RECEIVES
////////////////////////////////////
	public void onFingerTapDetected(int fingerIndex, Vector2 position)
	{
		// THIS WOULD BE AT THE END OF EVENT CHAIN
		// WE WOULD ONLY SEND AN EVENT, AND DECIDIVE WHICH EVENTS WE WANT TO
		// SEND NOW
		System.EventHandler<InputEventArgs> handler = RaiseInputEvent;
		// Input positions have a bottom-left origin while GUI rects use top-left, so y is flipped
		// before any containment test.
		Vector2 tmpP = new Vector2(position.x, Screen.height-position.y);
		if(!_lastDrawRect.Contains(tmpP))
		{
			return;
		}
		if(handler != null)
		{
			// convert input type, to agnostic type
			InputEventArgs.Type tmpInputType;
			// Off iPhone the finger index stands for a mouse button (0 left, 1 right, 2 middle),
			// and any other index is dropped. On iPhone every tap counts as a left click.
			if(Application.platform != RuntimePlatform.IPhonePlayer)
			{
				switch(fingerIndex)
				{
				case 0:
					tmpInputType = InputEventArgs.Type.MouseLeftClick;
					break;
				case 1:
					tmpInputType = InputEventArgs.Type.MouseRightClick;
					break;
				case 2:
					tmpInputType = InputEventArgs.Type.MouseMiddleClick;
					break;
				default:
					return;
				}
			}
			else
			{
				tmpInputType = InputEventArgs.Type.MouseLeftClick;
			}

			InputEventArgs tmpArgs;
			
			tmpArgs = new InputEventArgs(tmpInputType);
			tmpArgs.oPoint = tmpP;
			tmpArgs.senderComponent = this;
			handler(this, tmpArgs);
		}
	}

	public void onDragBeginDetected(Vector2 position, Vector2 delta)
	{
		Vector2 tmpP = new Vector2(position.x, Screen.height-position.y);
		if(_lastDrawRect.Contains(tmpP))
		{
			_dragStart = true;
		}
		_checkForStart = _model.display.coverTopRect.Contains(tmpP);
		// The assignment inside the condition is deliberate: it stores whether the drag began in
		// the item area, and only then is the list put into dragging.
		if( _checkItemsDrag = _model.display.coverRect.Contains(tmpP))
		{
			_itemDragList.setIsDraging(true);
		}
	}

	public void onDragMoveDetected(Vector2 position, Vector2 delta)
	{
		if(!_dragStart)
			return;
		Vector2 tmpP = new Vector2(position.x, Screen.height-position.y);
		if(!_lastDrawRect.Contains(tmpP))
		{
			return;
		}
		// This sums even when the drag is outside the item area, so a swipe over the top area can
		// still request the next frame.
		_dragDelta += delta.x;
		if(_checkItemsDrag)
		{
			// setInstantDrag only stores the step, and DragableList.update in onUpdate adds it to
			// globalDrag. Negating the non-positive globalDrag gives a scroll offset from 0 up to
			// max.
			_itemDragList.setInstantDrag((int)delta.x);
			_scroll.x = -_itemDragList.globalDrag;
		}
	}
	
	public void onDragEndDetected(Vector2 position)
	{
		// Example: with a 1200-wide draw rect the threshold is 200, so a drag from the top area
		// ending at -250 requests the next frame, while -150 or +250 does not.
		if(_checkForStart && Mathf.Abs(_dragDelta) > _lastDrawRect.width/6 && _dragDelta < 0)
		{
			_dragRequestNext = true;
		}
		// This reset runs for every drag end, wherever the drag began.
		_itemDragList.setIsDraging(false);
		_dragDelta = 0.0f;
		_dragEnded = true;
		_checkForStart = false;
	}

	#endregion //EVENTS
	#endregion //INPUT

	#region PUBLIC METHODS

#region CAROUSEL
	public void loadBackground(MyModel model)
	{
		if(_mainTexture)
		{
			unloadTexture(_mainTexture);
			_mainTexture = null;
		}
		// The background is the current frame's first image for the current language. Without a
		// current frame it stays unloaded.
		M3DP.Frame tmpFrame = model.m3dp.getCurrentFrame();
		if(tmpFrame == null)
		{
			return;
		}
		M3DP.Frame.DataImage dataImg;
		if((dataImg = tmpFrame.getDataImage(model.param.lang, 0)) != null)
		{
			_mainTexture = model.loadTexture(dataImg.resource);
		}
	}

	public void unloadBackground()
	{
		if(_mainTexture)
		{
			unloadTexture(_mainTexture);
			_mainTexture = null;
		}
	}
	private void unloadTexture(Texture texture)
	{
		Resources.UnloadAsset(texture);
	}


	public bool stopParentInput(InputEventArgs.Type inputType, Vector2 screenInputPosition)
	{
		// Never blocks input to the parent.
		return false;
	}
	
	public Rect getDrawRect()
	{
		return _lastDrawRect;
	}

	private void updateBackgroundGUI(MyModel model)
	{
		GUI.DrawTexture(model.display.coverTopRect, _mainTexture);
	}

#endregion //CAROUSEL

#endregion //PUBLIC METHODS

#region GENERAL
	public void onUpdateView(MyModel model, MyView view)
	{
		if(_mainTexture)
		{
			updateBackgroundGUI(model);
		}

		int tmpIndex = 0;

		int tmpFrameItem; 
		Rect tmpRect;
		Texture tmpTexture;

		Vector2 tmpItemSize;
		float tmpBegin;
		M3DP.Frame.DataImage dataImg;
		M3DP.Connection connection;

		List<M3DP.Frame> lFrameCover = model.m3dp.m3dp.getCoverList();
		tmpFrameItem = lFrameCover.Count;

		tmpItemSize = model.display.coverItemSize;

		// Centers a short list. With 5 per line, 3 frames, width 100 and padding 10 the lead space
		// is (5-3)/2*(100+20)+10 = 130.
		if(tmpFrameItem < model.param.display.coverItemPerLine)
			tmpBegin = (model.param.display.coverItemPerLine - tmpFrameItem) / 2.0f * (tmpItemSize.x + 2.0f * model.param.display.coverItemPadding)+model.param.display.coverItemPadding;
		else
			tmpBegin = model.param.display.coverItemPadding;
		GUI.Box(model.display.coverFullRect, string.Empty, GUI.skin.GetStyle(SkinBackground));
		GUILayout.BeginArea(model.display.coverRect);
		_scroll = GUILayout.BeginScrollView(_scroll, false, false);
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.Space(tmpBegin);
		foreach(M3DP.Frame coverFrame in lFrameCover)
		{
			// Padding goes before every item but the first and also after every item, so
			// neighbouring items are two paddings apart.
			if(tmpIndex > 0)
				GUILayout.Space(model.param.display.coverItemPadding);

			// Only the first connection is a click target, and an item without one never sets a
			// request.
			if(coverFrame.connections.Count > 0)
				connection = coverFrame.connections[0];
			else
				connection = null;

			if((dataImg = coverFrame.getDataImage(model.param.lang, 0)) != null)
			{
				tmpTexture = model.loadTexture(dataImg.resource);
				GUILayout.Label(tmpTexture, GUI.skin.GetStyle(SkinItem), GUILayout.Width(tmpItemSize.x), GUILayout.Height(tmpItemSize.y));
				tmpRect = GUILayoutUtility.GetLastRect();
				if(Event.current.type == EventType.MouseUp)
				{
					if(tmpRect.Contains(Event.current.mousePosition))
					{
						if(connection != null)
						{
							_requestFrameId = connection.frame_id;
						}
					}
				}
			}
			else
			{
				// An empty label keeps the slot size, so later items do not shift.
				GUILayout.Label(string.Empty, GUI.skin.GetStyle(SkinItem), GUILayout.Width(tmpItemSize.x), GUILayout.Height(tmpItemSize.y));
				tmpRect = GUILayoutUtility.GetLastRect();
				if(Event.current.type == EventType.MouseUp)
				{
					if(tmpRect.Contains(Event.current.mousePosition))
					{
						if(connection != null)
						{
							_requestFrameId = connection.frame_id;
						}
					}
				}
			}
			GUILayout.Space(model.param.display.coverItemPadding);
			tmpIndex++;
		}

		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();

		GUILayout.EndScrollView();
		
		// Example: three items 100 wide give max = 312, which bounds how far the list can scroll.
		_itemDragList.max = (int)((tmpItemSize.x+4) * lFrameCover.Count);
		
		GUILayout.EndArea();

		// The start button is checked only when no item click was recorded in this pass. It opens
		// the first cover frame's first connection.
		if(_requestFrameId < 0)
		{
			if(lFrameCover.Count > 0 && GUI.Button(model.display.coverStartRect, string.Empty, GUI.skin.GetStyle("empty-style")))
			{
				if((connection = lFrameCover[0].getConnection(0)) != null)
					_requestFrameId = connection.frame_id;
			}
		}

		// A request is sent only when no drag is active and no lightbox selection exists.
		if(_requestFrameId > 0 && !_dragStart && model.imageData.lightboxSelection == null)
		{
			// once we saved an unknown frame id we should never fall here, that means the resource packer is really damn broken,
			// example a frame that was previously send to be displayed is deleted
			if(model.m3dp.m3dp.getFrame(_requestFrameId) != null)
			{
				if(model.lightbox.isOpen)
				{
					model.lightbox.isOpen = false;
				}
				System.EventHandler<LogicEventArgs> handler = RaiseLogicEvent;
				LogicEventArgs tmpArgs = new LogicEventArgs(LogicEventArgs.Type.goNextFrame);
				tmpArgs.frameId = _requestFrameId;
				handler(this, tmpArgs);
			}
		}
		// Updated after drawing, so input checks use the rect from the previous draw.
		_lastDrawRect = model.display.fullscreenRect;
	}

	public void onUpdate(MyModel model)
	{
		// A swipe request is consumed once. If the lightbox is open it is dropped, not deferred.
		if(_dragRequestNext && ! model.lightbox.isOpen)
		{
			M3DP.Connection tmpConnection;
			List<M3DP.Frame> lFrameCover = model.m3dp.m3dp.getCoverList();
			if(lFrameCover.Count > 0)
			{
				if((tmpConnection = lFrameCover[0].getConnection(0)) != null)
				{
					System.EventHandler<LogicEventArgs> handler = RaiseLogicEvent;
					LogicEventArgs tmpArgs = new LogicEventArgs(LogicEventArgs.Type.goNextFrame);
					tmpArgs.frameId = tmpConnection.frame_id;
					handler(this, tmpArgs);
				}
			}
			_dragRequestNext = false;
		}
		else if(_dragRequestNext)
		{
			_dragRequestNext = false;
		}
		
		// Any item click not sent during the last draw is discarded here.
		_requestFrameId = -1;

		if(_dragEnded)
		{
			_dragStart = false;
			_dragEnded = false;
		}
		// Applies the pending drag step and clamps globalDrag to between -max and 0.
		_itemDragList.update(0.0f);
	}

	#endregion //GENERAL

	#region FULLSCREEN
	/// <summary>
	/// The fullscreen transitions need no handling in this view.
	/// </summary>
	public void onGoToFullscreen(MyModel model, MyModel.Display.FullscreenRequest request)
	{
	}
	
	public void onGoToUnfullscreen(MyModel model, MyModel.Display.FullscreenRequest request)
	{
	}
	
	public void onFullscreenRequestComplete(MyModel model, MyModel.Display.FullscreenRequest request)
	{
	}
	#endregion //FULLSCREEN
	
	
	#region COMPOSITE 
	// to use if we had composited components
	public void updateView(MyModel model, MyView view)
	{
		// Draws its own view first, then each child in insertion order.
		onUpdateView(model, view);
		foreach(IViewComponent i in _components)
		{
			i.updateView(model, view);
		}
	}
	
	public void update(MyModel model)
	{
		// Updates itself first, then each child in insertion order.
		onUpdate(model);
		foreach(IViewComponent i in _components)
		{
			i.update(model);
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
		_components.Clear();
	}
	/// <summary>
	/// Returns the live list, so outside edits change which children get updated and drawn.
	/// </summary>
	public List<IViewComponent> components{get{return _components;}}
	#endregion //COMPOSITE 

}
