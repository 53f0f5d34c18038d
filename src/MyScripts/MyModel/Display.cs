/*
 * Describes a set of screen rectangles and sizes for GUI elements, plus a registry of rectangles
 * that are currently in use. The constructor zeroes a few rectangles, leaves the skin null and
 * creates every list empty. isUsed, useRect and releaseRect then read and change the registry.
 * Rect is a value type compared by position and size, so the registry tracks rectangle values
 * rather than particular objects.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class MyModel {

	/**
	 *  @class Display
	 */
	public partial class Display {
	
		private Rect _alertRect;
		private Rect _alertFullscreenRect;

		private Rect _autoXRotationRect;
		private Rect _autoXRotationFullRect;

		private Rect _autoYRotationRect;
		private Rect _autoYRotationFullRect;

		private Rect _animationControllerRect;

		private Rect _coverRect;
		private Rect _coverTopRect;
		private Rect _coverStartRect;
		private Vector2 _coverItemSize;

		private Rect _cameraRect;
		private Rect _camera2Rect;

		private Rect _dynRect;
		private Rect _dynFullScreenRect;

        private Rect _dynMiddleHDRect;
        private Rect _dynMiddleHDFullscreenRect;
        private Rect _dynMiddleHDAreaRect;

        private Rect _dynTopRect;
        private Rect _dynTopFullscreenRect;

        private Rect _dynBottomRect;
        private Rect _dynBottomFullscreenRect;

        private Rect _dynBottomAreaRect;

        private Rect _homeButtonRect;

        private Rect _legendRect;
        private Rect _legendFullRect;
        private Rect _legendItemRect;
        private Rect _legendSwitchRect;
        private float _legendLabelSize;
        private Rect _legendButtonRect;
        private Rect _legendButtonFullRect;

        private Rect _loadingRect;

        private Rect _dataRect;

        private Rect _dataTopRect;
        private Rect _dataTopFullscreenRect;
        private Rect _dataTopAreaRect;

        private Rect _dataMiddleRect;
        private Rect _dataMiddleFullscreenRect;
        private Rect _dataMiddleAreaRect;

        private Rect _dataBottomRect;
        private Rect _dataBottomFullscreenRect;
        private Rect _dataBottomAreaRect;

        private Rect _dataImageAreaRect;
        private Rect _dataTitlePreviewRect;
        private Rect _dataTitlePreviewFullRect;

        private Rect _fullScreenRect;
        private Vector2 _fullScreenButtonSize;

        private Rect _pieMenuRect;
        private Rect _pieMenuRect2;
        private Rect _pieMenuFullscreenRect;

        private Vector2 _pieMenuCenter;
        private Vector2 _pieMenuItemSize;
        private Rect _pieMenuItemRect;
        private Rect _pieMenuItemLargeRect;
        private Rect _pieMenuItemFullscreenRect;
        private Rect _pieMenuItemFullscreenLargeRect;
        private Rect _pieMenuButtonRect;
        private Vector2 _pieMenuWidgetSize;

        private Vector2 _popupWindowSize;
        private Vector2 _popupWindowDecal;
        private Vector2 _popupWindowLineBlockSize;
        private Vector2 _popupWindowRectBlockSize;

        private Rect _qcmDisplayRect;
        private Rect _qcmDisplayFullscreenRect;
        private Vector2 _qcmProgressItemSize;

        private Rect _povResetButtonRect;
        private Rect _povResetFullscreenButtonRect;

        private Rect _sceneSwitchButtonRect;
        private Rect _sceneSwitchButtonFullRect;

        private Rect _triggerButtonRect;
        private Rect _triggerFullscreenButtonRect;

        private Rect _videoControllerSizeRect;
        private Rect _videoControllerRect;
        private Rect _videoControllerFullRect;

        /// <summary>
        /// Both video rectangle lists start empty in the constructor, so they are never null once a
        /// Display exists.
        /// </summary>
        private List<Rect> _listVideoRect;
        private List<Rect> _listVideoFullscreenRect;

        /// <summary>
        /// Starts at (0, 0) and is not changed anywhere in this code.
        /// </summary>
        Vector2 _screenSize;

        private Rect _dataConnectionLeftRect;
        private Rect _dataConnectionMiddleRect;
        private Rect _dataConnectionRightRect;
        /// <summary>
        /// Left null by the constructor, so code reading it has to allow for no skin having been
        /// assigned.
        /// </summary>
        private GUISkin _mainGUISKin;

		/// <summary>
		/// Holds each in-use rectangle at most once, because useRect checks for the value before
		/// adding it. Two rectangles with the same x, y, width and height count as the same entry.
		/// </summary>
		private List<Rect> _listUsedRect;
        private List<FullscreenRequest> _listFullscreenRq;
        private List<IViewComponent> _listFullscreenComponent;

        /// <summary>
        /// Rectangle fields that are not assigned here still start as all-zero values, because Rect
        /// is a struct. The lists have to be created here because the registry methods call
        /// Contains on them with no null check.
        /// </summary>
        public Display () {
		
        	// Rect
			_screenSize = new Vector2 (0, 0);
			
			_dynRect = new Rect (0, 0, 0, 0);
			
			_legendRect = new Rect (0, 0, 0, 0);
			
			_dataRect = new Rect (0, 0, 0, 0);
			_dataTopRect = new Rect (0, 0, 0, 0);
			_dataBottomRect = new Rect (0, 0, 0, 0);
			
			_dataConnectionLeftRect = new Rect (0, 0, 0, 0);
			_dataConnectionMiddleRect = new Rect (0, 0, 0, 0);
			_dataConnectionRightRect = new Rect (0, 0, 0, 0);

			
			_mainGUISKin = null;


			// liste d'utilisation
			_listUsedRect = new List<Rect> ();
			_listVideoRect =  new List<Rect> ();
            _listVideoFullscreenRect = new List<Rect>();

            _listFullscreenRq = new List<FullscreenRequest>();
            _listFullscreenComponent = new List<IViewComponent>();
			
		}

		
		/// <summary>
		/// Matches by value, so any rectangle equal in position and size to a registered one
		/// reports true.
		/// </summary>
		public bool isUsed (Rect rect) {
			return _listUsedRect.Contains (rect);
		}

		public void useRect (Rect rect) {
			// Registering the same rectangle twice keeps a single entry. For example, useRect(r),
			// then useRect(r), then releaseRect(r) leaves isUsed(r) false.
			if (!_listUsedRect.Contains (rect)) {
				_listUsedRect.Add (rect);
			}
		}

		public void releaseRect (Rect rect) {
			// Releasing a rectangle that was never registered changes nothing. Because useRect
			// prevents duplicates, removing one entry frees the rectangle completely.
			if (_listUsedRect.Contains (rect)) {
				_listUsedRect.Remove (rect);
			}
		}

	}
}
