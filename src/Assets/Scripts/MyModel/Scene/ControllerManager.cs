/*
 * Acts as the IController the rest of the scene talks to: every input event goes to the controller
 * set with setController, or to a built-in fly-mode controller while none is set. It also owns the
 * view-point choice for the current Controllable. It asks the camera manager to stick the Main
 * camera to the selected fixed or following view point object. The auto-forward flag mirrors the
 * last onAutoForward or onStopAutoForward call.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class MyModel{

	public partial class Scene{

		public class ControllerManager: IController {

                        /// <summary>
                        /// Created here, but it receives input only once it is passed to
                        /// setController.
                        /// </summary>
                        public IController              Boat;
                        private bool                    _autoForward;
                        private MyModel.Scene           _scene;
                        private Controllable.ViewPointType  _viewPointType;
			private IController             _currentController;
                        private Controllable            _currentControllable;
			private IController             _flyModeController;
                        /// <summary>
                        /// Stays -1 until a view point of that kind is chosen. Fixed and following
                        /// indices are kept apart, so switching type keeps each list's last choice.
                        /// </summary>
                        private int                     _fixedIndex;
                        private int                     _followingIndex;
			private List<IController>       _listController;

			public ControllerManager (MyModel.Scene scene) {
                                _scene               = scene;
                                _autoForward         = false;
                                _viewPointType       = Controllable.ViewPointType.None;
				_currentController   = null;
                                Boat                 = new BoatController();
				_flyModeController   = new FlyModeController();
				_fixedIndex          = -1;
                                _followingIndex      = -1;
				_listController      = new List<IController>();
			}

                        /// <summary>
                        /// The flag is set before forwarding, whichever controller receives the
                        /// call.
                        /// </summary>
                        public void onAutoForward (MyModel.Scene scene) {
                                _autoForward = true;
				if (_currentController != null) {
                                        _currentController.onAutoForward(scene);
				}
				else {
                                        _flyModeController.onAutoForward(scene);
				}
			}
                        public void onStopAutoForward (MyModel.Scene scene) {
                                _autoForward = false;
				if (_currentController != null) {
                                        _currentController.onStopAutoForward(scene);
				}
				else {
                                        _flyModeController.onStopAutoForward(scene);
				}
			}
			public void onDragMove (Vector2 oPoint, Vector2 dPoint, float time, MyModel.Scene scene) {
				if (_currentController != null) {
					_currentController.onDragMove(oPoint, dPoint, time, scene);
				}
				else {
					_flyModeController.onDragMove(oPoint, dPoint, time, scene);
				}
			}
			public void onDrag2Move (Vector2 oPoint, Vector2 dPoint, float time, MyModel.Scene scene) {
				if (_currentController != null) {
					_currentController.onDrag2Move(oPoint, dPoint, time, scene);
				}
				else {
					_flyModeController.onDrag2Move(oPoint, dPoint, time, scene);
				}
			}
			public void onDragStay (Vector2 point, float time, MyModel.Scene scene) {
				if (_currentController != null) {
					_currentController.onDragStay(point, time, scene);
				}
				else {
					_flyModeController.onDragStay(point, time, scene);
				}
			}

                        /// <summary>
                        /// If the controllable has a fixed view point at index 0, the camera is
                        /// stuck to it straight away. Otherwise the camera stays where it is and
                        /// the previous indices are kept.
                        /// </summary>
                        public void setController (IController controller, Controllable controllable) {
				_currentController     = controller;
                                _currentControllable   = controllable;
                                if (controllable.getFixedViewPoint(0)) {
                                        _fixedIndex = 0;
                                        setViewPoint(Controllable.ViewPointType.Fixed, 0);
                                }
			}
                        /// <summary>
                        /// The camera stays stuck to whatever view point was last chosen, and the
                        /// stored indices and type are not cleared.
                        /// </summary>
                        public void removeController () {
                                _currentControllable   = null;
                                _currentController     = null;
                        }
                        /// <summary>
                        /// Without a controllable nothing changes. Otherwise the type is recorded
                        /// and the camera unstuck before the switch, so an index at or beyond the
                        /// count, or a type other than Fixed or Following, leaves the camera free
                        /// while viewPointType still reports the new type. For example, with 2
                        /// fixed view points, index 2 unsticks the camera and keeps _fixedIndex as
                        /// it was.
                        /// </summary>
                        public void setViewPoint (Controllable.ViewPointType type, int index) {
                                if (_currentControllable == null) return;
                                _viewPointType = type;
                                _scene.cameras.unstickGameObject();
                                switch (type) {
                                case Controllable.ViewPointType.Fixed:
                                        if (index < fixedViewPointCount) {
                                                _fixedIndex = index;
                                                _scene.cameras.stickGameObject(CameraManager.Select.Main, _currentControllable.getFixedViewPoint(index), null);
                                        }
                                        break;
                                case Controllable.ViewPointType.Following:
                                        if (index < followingViewPointCount) {
                                                _followingIndex = index;
                                                _scene.cameras.stickGameObject(CameraManager.Select.Main, _currentControllable.getFollowingViewPoint(index), null);
                                        }
                                        break;
                                }
                        }

                        public Controllable.ViewPointType       viewPointType { get { return _viewPointType; } }
                        public bool                             autoForward {
                                                                        get { return _autoForward; }
                                                                        // Setting this only changes the flag; no controller
                                                                        // is told.
                                                                        set { _autoForward = value; }
                                                                }
                        /// <summary>
                        /// Returns 0 when no controllable is set, so the index checks in
                        /// setViewPoint fail.
                        /// </summary>
                        public int                              fixedViewPointCount {
                                                                        get {
                                                                                if (_currentControllable == null) return 0;
                                                                                return _currentControllable.fixedViewPointCount;
                                                                        }
                                                                }
                        public int                              fixedViewPointIndex { get { return _fixedIndex; } }
                        public int                              followingViewPointCount {
                                                                        get {
                                                                                if (_currentControllable == null) return 0;
                                                                                return _currentControllable.followingViewPointCount;
                                                                        }
                                                                }
                        public int                              followingViewPointIndex { get { return _followingIndex; } }

		}

	}

}
