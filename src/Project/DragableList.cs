using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A horizontal list moved by drag deltas, with decaying momentum, optional snapping to item edges,
/// and optional clamping of the drag to between -max and 0.
/// </summary>
public class DragableList
{
#region CONSTRUCTOR
	public DragableList(bool useMagnetism, bool restrictToNegative)
	{
		_changed = false;
		_currentIndex = 0;
		_glIdx = -1;
		_itemCount = 0;
		
		_buildRect = false;
		
		_isDraging = false;
		_isStationary = false;
		
		_listRects = new List<Rect>();
		_rectSize = new Vector2();
		
		_instantDrag = 0;
		_magneticDrag = 0;
		_lastInstantDrag = 0;
		
		_constDrag = 0.0f;
		
		_startTimer = 0.0f;
		_smoothTimer = 0.0f;
		
		_magneticTimer = 0.0f;
		_magneticTimerRest = 0.0f;
		
		_restrictToNegative = restrictToNegative;
		_useMagnetism = useMagnetism;
		
		_inactive = false;
		
		_globalDrag = 0;
		_maxDrag = 0;
		
		_dragLock = new Object();
	}
#endregion //CONSTRUCTOR
	
#region GENERAL
	public void init(bool buildRect, Vector2 displayPos, Vector2 displaySize, int itemDisplayedCount, int itemCount)
	{
		reset();
		_changed = true;
		_buildRect = buildRect;
		_displayPos = displayPos;
		_itemCount = itemCount;

		// One extra slot holds the partial item that shows at an edge while scrolling.
		_displayedItemCount = itemDisplayedCount + 1;
		
		float tmpPosX, tmpPosY;
		// Example: a width of 800 over 3 items gives 266.67, which rounds to 267.
		float tmpW = Mathf.Round(displaySize.x / itemDisplayedCount);
		float tmpH = displaySize.y;
		
		// After reset, _currentIndex is _glIdx when one was set, so init restores the index given
		// to setCurrentIndex. Index 2 with width 267 gives -534.
		_globalDrag = -(_currentIndex * Mathf.RoundToInt(tmpW));
		
		_rectSize = new Vector2(tmpW, tmpH);
		
		// At the maximum drag, the last item starts at the left edge. Four items of 267 give 801.
		_maxDrag = Mathf.RoundToInt(_rectSize.x) * (itemCount-1);
		
		if(_buildRect) 
		{
			tmpPosX = displayPos.x;
			tmpPosY = displayPos.y;
			for(int i = 0 ; i < _displayedItemCount; i++)
			{
				_listRects.Add(new Rect(tmpPosX, tmpPosY, tmpW, tmpH));
				tmpPosX += _rectSize.x;
			}
		}
	}
	
	public delegate void SmoothEndEventHandler(int leftDiff, int rightDiff);
	public event SmoothEndEventHandler OnSmoothEnded;
	
	public void reset()
	{
		_changed = false;
		_buildRect = false;
		
		_isDraging = false;
		_isStationary = false;
		
		_listRects.Clear();
		_currentIndex = 0;
		// reset keeps _glIdx, so the index chosen last survives a re-init.
		if(_glIdx >= 0)
			_currentIndex = _glIdx;
		_displayedItemCount = 0;
		_itemCount = 0;
		
		_instantDrag = 0;
		_lastInstantDrag = 0;
		_constDrag = 0.0f;
		
		_globalDrag = 0;
		_maxDrag = 0;

		_rectSize = new Vector2();
		
		_smoothTimer = 0.0f;
		_startTimer = 0.0f;
	}
	
	public void update(float ellapsedTime)
	{
		_changed = false;
		if(_instantDrag != 0)
		{
			_inactive = false;

			_globalDrag += _instantDrag;
			_constDrag = _instantDrag;
			_lastInstantDrag = _instantDrag;
			
			// This is integer division, so any drag under 20 pixels gets the 1 second minimum. A
			// drag of -45 gives 4, so the smoothing lasts 4 seconds.
			_startTimer = Mathf.Abs(_instantDrag / 10);
			if(_startTimer < 1.0f) _startTimer = 1.0f;
			
			// for faster completion,  timer = startTimer and is removed from increment
			_smoothTimer = _startTimer;
			
			_instantDrag = 0;
		}
		
		if(_smoothTimer > 0.01f)
		{
			_changed = true;
			// here _startTimer can be replaced by "deltaTime" if we need to take in account the frame percentage
			_smoothTimer -= Time.deltaTime;
			// The lerp factor rises from 0 towards 1 as the timer runs down, so the remaining
			// momentum fades faster each frame.
			_constDrag = Mathf.Lerp(_constDrag, 0.0f, 1.0f - (_smoothTimer / _startTimer));
			int tmpDrag = Mathf.RoundToInt(_constDrag);
			// While stationary, momentum still decays but no longer moves the list.
			if(!_isStationary)
				_globalDrag += tmpDrag;

			
			// Snapping is chosen once, after dragging or stationary mode has ended and the
			// smoothing is almost over.
			if(_smoothTimer < 0.09f && _inactive)
			{
				// leftDiff is how far the drag has passed the start of the current item, and
				// rightDiff is the distance left to the next one. With a drag of -300, width 267
				// and index 1, left is 33 and right is 234.
				int tmpLeftDiff = (_globalDrag < 0 ? -_globalDrag : 0) - (_currentIndex * (Mathf.FloorToInt(_rectSize.x)));
				int tmpRightDiff = Mathf.FloorToInt(_rectSize.x) - tmpLeftDiff;
				if(OnSmoothEnded != null)
					OnSmoothEnded(tmpLeftDiff, tmpRightDiff);
				_inactive = false;
				
				// if _lastInstantDrag < 0, dragTo left
				if(_lastInstantDrag < 0 && _useMagnetism)
					_magneticDrag = tmpRightDiff;
				// if _lastInstantDrag > 0, dragTo right
				else if(_useMagnetism)
					_magneticDrag = -tmpLeftDiff;

				_magneticTimer = 0.0f;
				// The correction always takes about 0.5 seconds, whatever its length. For 33
				// pixels that is about 0.015 seconds per pixel.
				_magneticTimePerPixel = 0.5f / Mathf.Abs(_magneticDrag);
			}
		}
		
		if(_useMagnetism && _magneticDrag != 0)
		{
			_changed = true;
			_magneticTimerRest += Time.deltaTime;
			// Leftover time carries into the next frame, so moves smaller than a pixel are not
			// lost.
			int tmpMagnetInt = Mathf.RoundToInt( _magneticTimerRest / _magneticTimePerPixel);
			if(tmpMagnetInt != 0)
			{
				_magneticTimerRest -= tmpMagnetInt * _magneticTimePerPixel;
				// going left
				if(_magneticDrag < 0)
				{
					_globalDrag += tmpMagnetInt;
					_magneticDrag += tmpMagnetInt;
				}
				// going right
				else
				{
					_globalDrag -= tmpMagnetInt;
					_magneticDrag -= tmpMagnetInt;
				}
			}
		}
		
		// The clamp runs after momentum and magnetism, so neither can push past either end.
		if(_globalDrag > 0 && _restrictToNegative)
		{
			_globalDrag = 0;
		}
		else if(_globalDrag < -_maxDrag && _restrictToNegative)
		{
			_globalDrag = -_maxDrag;
		}
		
		if(_listRects.Count == 0)
		{
			_currentIndex = 0;
		}
		else
		{
			_currentIndex = Mathf.FloorToInt(Mathf.Abs(_globalDrag) / _rectSize.x);
		}

		// update rect list
		if(_listRects.Count > 0)
		{
			updateRects();
		}
	}
	
	private void updateRects()
	{
		// This is the pixel offset inside the current item, used to shorten the first slot so the
		// following slots start flush after it.
		int tmpBeginningDrag = Mathf.Abs(_globalDrag) - (_currentIndex * Mathf.FloorToInt(_rectSize.x));
		
		float tmpPosX = _displayPos.x;
		float tmpPosY = _displayPos.y;
		float tmpW;
		for(int i = 0; i < _listRects.Count; i++)
		{
			if(i == 0 && _globalDrag != _maxDrag)
			{
				tmpW = _rectSize.x - tmpBeginningDrag;
				_listRects[i] = new Rect(tmpPosX, tmpPosY, tmpW, _rectSize.y);
				tmpPosX += tmpW;
			}
			else
			{
				_listRects[i] = new Rect(tmpPosX, tmpPosY, _rectSize.x, _rectSize.y);
				tmpPosX += _rectSize.x;
			}
		}
	}
	
	public void setIsStationnary(bool value)
	{
		_isStationary = value;
		
		if(!_isDraging && !_isStationary)
		{
			_inactive = true;
		}
	}
	
	public void setIsDraging(bool value)
	{
		_isDraging = value;
		if(!_isDraging && !_isStationary)
		{
			_inactive = true;
		}
	}
	
	public void setInstantDrag(int drag)
	{
		lock (_dragLock)
		{
			_instantDrag = drag;
		}
	}
	
	public int getRelativeCurrentIndex(float rectPerc)
	{
		if(_listRects.Count == 0)
		{
			return 0;
		}
		return Mathf.FloorToInt(Mathf.Abs(_globalDrag + (rectPerc * _rectSize.x)) / _rectSize.x);
	}
	
	public void setCurrentIndex(int idx)
	{
		_glIdx = idx;
		_currentIndex = idx;
		_globalDrag = -(idx * Mathf.FloorToInt(_rectSize.x));
		updateRects();
	}
	
	public void setView(int perc)
	{
		// A percentage from 0 to 100 maps to an index from 0 to count-1, with truncation. 50
		// percent of 9 items gives index 4.
		int newIdx = perc * (_itemCount-1) / 100;
		
		_currentIndex = newIdx;
		_globalDrag = -(newIdx * Mathf.FloorToInt(_rectSize.x));
		
		// Re-runs the clamp and the rect update for the new position.
		update(0);
	}

	public Rect getRect(int requestIdx)
	{
		int tmpBeginningDrag = Mathf.Abs(_globalDrag) - (_currentIndex * Mathf.FloorToInt(_rectSize.x));
		if(tmpBeginningDrag < 0)
			tmpBeginningDrag = 0;
		
		float tmpPosX = _displayPos.x;
		float tmpPosY = _displayPos.y;
		if(requestIdx == 0)
		{
			tmpPosX -= tmpBeginningDrag;
			return new Rect(tmpPosX, tmpPosY, _rectSize.x, _rectSize.y);
		}
		tmpPosX = _displayPos.x + (requestIdx * _rectSize.x) - tmpBeginningDrag;
		return new Rect(tmpPosX, tmpPosY, _rectSize.x, _rectSize.y);
	}
	
	public override string ToString()
	{
		string output = "";
		output += "idx: "+_currentIndex+
			", v: "+_instantDrag+
			", drag: "+_isDraging+
			", stat: "+_isStationary+
			", list: "+_listRects.Count+
			", [0]: "+(_listRects.Count > 0 ? _listRects[0].ToString() : "none");
		return output;
	}
#endregion //GENERAL
	
#region PROPERTIES
	public bool changed{get{return _changed;}}
	/// <summary>
	/// Setting this replaces the limit computed by init, and the clamp uses the new value from the
	/// next update on.
	/// </summary>
	public int max{get{return _maxDrag;}set{_maxDrag = value;}}
	public int displayedItemCount{get {return _displayedItemCount;}}
	public int currentIndex{get{return _currentIndex; }}
	public int globalDrag{get{return _globalDrag;}set{_globalDrag = value;}}
	public int instantDrag{get{return _instantDrag;}}
	public int magneticDrag{get{return _magneticDrag;}}
#endregion //PROPERTIES
	
	private int			_currentIndex;
	private int 		_glIdx;						// index restored on reset
	private int 		_itemCount;					// total number of item
	private int 		_displayedItemCount; 		// number of item displayed in the screen (potentially +1 if out of bound slices)
	private int			_instantDrag;				// virtual drag which completed after some time in timer
	private int			_lastInstantDrag;			// as the name says
	private int			_magneticDrag;				// drag that corrects the list
	private float		_magneticTimerRest;			// value to adjust the magnetism timer
	private float 		_magneticTimePerPixel;		// time needed per pixel of magnetic correction
	private float		_constDrag;					// value decreased while _smoothTimer runs
	private float		_startTimer;				// value that always is at max when _timer was reset, used to compute the multiplicator for _constDrag
	private float		_smoothTimer;				// when _smoothTimer starts drag is lerp completed by _constDrag in function of the deltaTime and _startTimer
	private float		_magneticTimer;				// not used for the moment
	
	private int 		_globalDrag;				// the accumulated drag, changed by _instantDrag and
	private int			_maxDrag;					// maximum value the drag can hold
	
	private bool		_changed;					// state that tells if the var changed and have to be tested somewhere
	private bool		_isDraging;					// is it drag ?
	private bool		_isStationary;				// does it stop at some point ?
	
	private bool		_buildRect;					// completed by init(), true to construct _listRects
	private Vector2		_displayPos;				// position where the list should be drawn
	private Vector2		_rectSize;					// size of a rect
	
	private bool		_inactive;					// state to decide when to init the magnetic drag if any
	private bool		_useMagnetism;				// set if _magneticDrag stopping is needed
	private bool		_restrictToNegative;		// set if the _globalDrag should have its value betweem _maxDrag and 0
	
	private Object 		_dragLock;					// lock for thread security when _instantDrag is modified
	
	private List<Rect>	_listRects;					// rect for displayed slices
}
