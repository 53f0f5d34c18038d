/*
 * Holds cameras keyed Main and Secondary and moves, rotates, zooms and raycasts through them. push
 * records each camera with its starting viewport and field of view. Most other methods look the
 * camera up by key and return early, or return null or zero, if it was never pushed; the canMove
 * and canZoom checks instead index Main directly. One object at a time is tracked in _sticked:
 * stickGameObject parents it under a camera, rotate and rotateAround detach it during the turn and
 * reattach it, and unstickGameObject or reset let it go. Collision checks cast 20 units along a
 * local camera axis and refuse movement when a tagged constraint is closer than 2 units.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class MyModel{

	public partial class Scene{

		public class CameraManager {

			public enum Select {Main, Secondary};

			private MyModel.Scene               _scene;
                        private MyModel.Scene.ObjectManager _objManager;
                        /// <summary>
                        /// The object currently parented to a camera, or to the target box by
                        /// observe; rotate and rotateAround reparent it to the camera afterwards.
                        /// </summary>
                        private GameObject                  _sticked;
			private Dictionary<Select, GameObject>      _listCamera;
			private Dictionary<GameObject, Rect>        _listDefaultRect;
			private Dictionary<GameObject, float>       _listDefaultFieldOfView;

			public CameraManager (MyModel.Scene scene) {
				_scene                   = scene;
                                _objManager              = scene.objects;
                                _sticked                 = null;
				_listCamera              = new Dictionary<Select, GameObject>();
				_listDefaultRect         = new Dictionary<GameObject, Rect>();
                                _listDefaultFieldOfView  = new Dictionary<GameObject, float>();
			}

			/// <summary>
			/// The end point is direction*distance taken in the camera's local space, so the ray
			/// follows the camera's orientation. Physics.Raycast's bool result is ignored, and the
			/// returned hit has a null collider when nothing is struck within distance.
			/// </summary>
			public RaycastHit physicRaycastFromCamera (GameObject camera, Vector3 direction, float distance) {
                                Vector3 o = camera.transform.position;
                                Vector3 d = camera.transform.TransformPoint(direction * distance);
                                Debug.DrawLine(o, d, Color.cyan);
                                RaycastHit         hit;
                                Physics.Raycast(o, d - o, out hit, distance);
                                return hit;
			}
                        /// <summary>
                        /// Walks up from the collider's object until it reaches a Target or
                        /// CameraConstraint tag or the hierarchy root. A collider on any descendant
                        /// of such a tagged object counts; a chain ending on an untagged root does
                        /// not.
                        /// </summary>
                        public bool isCameraConstraint(Collider collider) {
                                GameObject   parent;
                                parent = collider.gameObject;
                                while (parent.tag != "Target" && parent.tag != "CameraConstraint" && parent.transform.parent) {
                                        parent = parent.transform.parent.gameObject;
                                }
                                if (parent.tag == "Target" || parent.tag == "CameraConstraint") {
                                        return true;
                                }
                                return false;
                        }
                        /// <summary>
                        /// Needs a Main camera to have been pushed, since the dictionary indexer
                        /// throws otherwise. Only a constraint hit closer than 2 units blocks: a
                        /// CameraConstraint at 1.5 gives false, one at 3 gives true, and hits on
                        /// other objects never block. The five checks below use the same test along
                        /// their own axis.
                        /// </summary>
                        public bool canMoveRight() {
                                GameObject       camera;
                                RaycastHit       hit;
                                camera = _listCamera[Select.Main];
                                hit = physicRaycastFromCamera(camera, Vector3.right, 20f);
                                if (hit.collider && hit.distance < 2f && isCameraConstraint(hit.collider)) {
                                        return false;
                                }
                                return true;
                        }
                        public bool canMoveLeft() {
                                GameObject       camera;
                                RaycastHit       hit;
                                camera = _listCamera[Select.Main];
                                hit = physicRaycastFromCamera(camera, Vector3.left, 20f);
                                if (hit.collider && hit.distance < 2f && isCameraConstraint(hit.collider)) {
                                        return false;
                                }
                                return true;
                        }
                        public bool canMoveUp() {
                                GameObject       camera;
                                RaycastHit       hit;
                                camera = _listCamera[Select.Main];
                                hit = physicRaycastFromCamera(camera, Vector3.up, 20f);
                                if (hit.collider && hit.distance < 2f && isCameraConstraint(hit.collider)) {
                                        return false;
                                }
                                return true;
                        }
                        public bool canMoveDown() {
                                GameObject       camera;
                                RaycastHit       hit;
                                camera = _listCamera[Select.Main];
                                hit = physicRaycastFromCamera(camera, Vector3.down, 20f);
                                if (hit.collider && hit.distance < 2f && isCameraConstraint(hit.collider)) {
                                        return false;
                                }
                                return true;
                        }
                        /// <summary>
                        /// Forward is the camera's local +z, so this checks what lies ahead along
                        /// its view.
                        /// </summary>
                        public bool canZoomIn() {
                                GameObject       camera;
                                RaycastHit       hit;
                                camera = _listCamera[Select.Main];
                                hit = physicRaycastFromCamera(camera, Vector3.forward, 20f);
                                if (hit.collider && hit.distance < 2f && isCameraConstraint(hit.collider)) {
                                        return false;
                                }
                                return true;
                        }
                        public bool canZoomOut() {
                                GameObject       camera;
                                RaycastHit       hit;
                                camera = _listCamera[Select.Main];
                                hit = physicRaycastFromCamera(camera, Vector3.back, 20f);
                                if (hit.collider && hit.distance < 2f && isCameraConstraint(hit.collider)) {
                                        return false;
                                }
                                return true;
                        }
			/// <summary>
			/// Dictionary.Add throws if the key is already used, or if the same camera object is
			/// pushed under a second key.
			/// </summary>
			public void push (Select select, GameObject gObj) {
				_listCamera.Add(select, gObj);
				_listDefaultRect.Add(gObj, new Rect(gObj.camera.rect));
                                _listDefaultFieldOfView.Add(gObj, gObj.camera.fieldOfView);
			}
                        /// <summary>
                        /// Acts only when the camera key is known, attachToCamera is true and a
                        /// target box exists. gObj is then parented to the target box, not the
                        /// camera, and becomes the tracked object.
                        /// </summary>
                        public void observe (Select select, GameObject gObj, GameObject pivot, bool attachToCamera) {
                                if (!_listCamera.ContainsKey(select)) return;
                                if (attachToCamera && _objManager.targetBox) {
                                        gObj.transform.parent             = _objManager.targetBox.transform;
                                        _sticked = gObj;
                                }
                        }
			/// <summary>
			/// A point 10 units deep at the screen position is turned into a world point, and the
			/// camera position is subtracted to get the ray direction, so the ray passes through
			/// that pixel. Returns the hit object, or null when nothing is hit.
			/// </summary>
			public GameObject raycast (Select select, Vector2 screenPosition, float distance) {
                                if (!_listCamera.ContainsKey(select)) return null;
                                Ray           ray;
                                Vector3       screenToWorld;
                                RaycastHit    hit;
				GameObject    camera = _listCamera[select];
				screenToWorld = new Vector3(screenPosition.x, screenPosition.y, 10f);
				screenToWorld = camera.camera.ScreenToWorldPoint(screenToWorld) - camera.transform.position;
				ray = new Ray(camera.transform.position, screenToWorld);
				hit = new RaycastHit();
				if (Physics.Raycast(ray, out hit, distance)) return hit.transform.gameObject;
				return null;
			}
			/// <summary>
			/// Depth is the far clip distance times zRatio: far 1000 and zRatio 0.1 give a point
			/// 100 units in front of the camera.
			/// </summary>
			public Vector3 screenToWorldPosition (Select select, Vector2 screenPosition, float zRatio) {
                                if (!_listCamera.ContainsKey(select)) return Vector3.zero;
                                Vector3 screenPoint;
				GameObject camera = _listCamera[select];
				screenPoint = new Vector3(screenPosition.x, screenPosition.y, camera.camera.far * zRatio);
				screenPoint = camera.camera.ScreenToWorldPoint(screenPoint);
                                return screenPoint;
			}
                        /// <summary>
                        /// The camera is first translated so it sits exactly at gObj's position,
                        /// before any parenting, so the move does not drag the object along. Any
                        /// earlier tracked object is then detached. If gObj has a parent, that
                        /// parent is what goes under the camera, so gObj keeps its offset within
                        /// it. The parented object is registered with the object manager, and the
                        /// camera is optionally turned toward target.
                        /// </summary>
                        public void stickGameObject (Select select, GameObject gObj, GameObject target) {
                                if (!_listCamera.ContainsKey(select)) return;
                                Vector3      v3distance;
                                GameObject   camera;
                                camera = _listCamera[select];
                                v3distance = gObj.transform.position - camera.gameObject.transform.position;
                                camera.transform.Translate(v3distance, Space.World);
                                unstickGameObject();
                                if (gObj.transform.parent) {
                                        gObj.transform.parent.parent = camera.transform;
                                        _sticked = gObj.transform.parent.gameObject;
                                } else {
                                        gObj.transform.parent = camera.transform;
                                        _sticked = gObj;
                                }
                                _scene.objects.registerSceneObject (_sticked);
                                if (target) camera.transform.LookAt(target.transform);
                        }
                        /// <summary>
                        /// Setting the parent to null keeps the object's world pose and leaves it
                        /// at the scene root.
                        /// </summary>
                        public void unstickGameObject () {
                                if (_sticked) {
                                        _sticked.transform.parent = null;
                                        _sticked = null;
                                }
                        }
                        /// <summary>
                        /// The aim point is 30% across and half-way up the screen, 5 units beyond
                        /// the near plane; on a 1000x600 screen that is pixel (300, 300), and
                        /// Screen.height/2 is integer division. The whole target is shifted so
                        /// gObj's origin lands on that point, but only when the camera has children
                        /// and gObj lies under the target.
                        /// </summary>
                        public void lookAtTargetChild (Select select, GameObject gObj) {
                                if (!_listCamera.ContainsKey(select)) return;
				Vector3      v3viewCenter, v3distance;
                                GameObject   camera;
                                camera = _listCamera[select];
                                v3viewCenter = new Vector3(Screen.width*0.6f/2f, Screen.height/2, camera.camera.nearClipPlane + 5);
                                v3viewCenter = camera.camera.ScreenToWorldPoint(v3viewCenter);
                                if (camera.transform.childCount > 0) {
                                        if (!gObj.transform.IsChildOf(_objManager.target.transform)) return;
                                        v3distance = v3viewCenter - gObj.transform.TransformPoint(Vector3.zero);
                                        _objManager.target.transform.position += v3distance;
                                }
                        }
			public void setRect (Select select, Rect rect) {
                                if (!_listCamera.ContainsKey(select)) return;
				GameObject camera = _listCamera[select];
				camera.camera.rect = rect;
			}

                        /// <summary>
                        /// Direct children of the camera, except those tagged CameraBackground,
                        /// slide along the camera's -z, which is towards it for objects in front.
                        /// The camera itself and its field of view do not change; zoomOut is the
                        /// same with +value.
                        /// </summary>
                        public void zoomIn (Select select, float value) {
                                if (!_listCamera.ContainsKey(select)) return;
				GameObject camera = _listCamera[select];
				foreach (Transform child in camera.transform) {
                                        if (child.tag != "CameraBackground") {
                                                child.Translate(camera.transform.TransformDirection(0f, 0f, -value), Space.World);
                                        }
				}
			}
			public void zoomOut (Select select, float value) {
                                if (!_listCamera.ContainsKey(select)) return;
				GameObject camera = _listCamera[select];
				foreach (Transform child in camera.transform) {
                                        if (child.tag != "CameraBackground") {
                                                child.Translate(camera.transform.TransformDirection(0f, 0f, value), Space.World);
                                        }
				}
			}
                        /// <summary>
                        /// Restores only the field of view saved by push; child offsets from zoomIn
                        /// and zoomOut are left as they are.
                        /// </summary>
                        public void zoomReset (Select select) {
                                if (!_listCamera.ContainsKey(select)) return;
				GameObject camera = _listCamera[select];
                                resetZoom(camera);
                        }
			/// <summary>
			/// The local (x, 0, y) step is turned into world space and its height removed, so the
			/// camera slides horizontally. When the camera is tilted the step shrinks; looking
			/// straight down, a forward input becomes vertical and is zeroed.
			/// </summary>
			public void move (Select select, float x, float y) {
                                if (!_listCamera.ContainsKey(select)) return;
				Vector3   v3axis;
				GameObject camera = _listCamera[select];
				v3axis = camera.transform.TransformDirection(x, 0f, y);
				v3axis.y = 0;
				camera.transform.Translate(v3axis, Space.World);
			}
			/// <summary>
			/// The tracked object is unparented during the turn so it keeps its world pose, then
			/// reparented to the camera. Pitch and roll use the camera's own axes while yaw uses
			/// world up, so the yaw step does not tilt the horizon.
			/// </summary>
			public void rotate (Select select, float x, float y, float z, float velocity) {
                                if (!_listCamera.ContainsKey(select)) return;
				GameObject camera = _listCamera[select];
                                if (_sticked) _sticked.transform.parent = null;
				camera.transform.Rotate(new Vector3(x, 0, z), velocity, Space.Self);
				camera.transform.Rotate(new Vector3(0, y, 0), velocity, Space.World);
                                if (_sticked) _sticked.transform.parent = camera.gameObject.transform;
                        }
			/// <summary>
			/// Orbits the camera around target's position about axis (x, y, z) by velocity degrees,
			/// with the same detach and reattach of the tracked object.
			/// </summary>
			public void rotateAround (Select select, GameObject target, float x, float y, float z, float velocity) {
                                if (!_listCamera.ContainsKey(select)) return;
				GameObject camera = _listCamera[select];
                                if (_sticked) _sticked.transform.parent = null;
				camera.transform.RotateAround(target.transform.position, new Vector3(x, y, z), velocity);
                                if (_sticked) _sticked.transform.parent = camera.gameObject.transform;
			}
			/// <summary>
			/// Does nothing when the object manager has no target.
			/// </summary>
			public void rotateAroundTarget (Select select, float x, float y, float z, float value) {
                                if (_scene.objects.target) rotateAround(select, _scene.objects.target, x, y, z, value);
			}
			/// <summary>
			/// The translation cancels the current position and adds -5 on z, so the camera ends at
			/// world (0, 0, -5); from (3, 2, 1) it moves by (-3, -2, -6). Rotation returns to
			/// identity and any Skybox component is destroyed.
			/// </summary>
			public void resetCamera (Select select) {
                                if (!_listCamera.ContainsKey(select)) return;
				GameObject camera   = _listCamera[select];
                                resetZoom(camera);
				camera.transform.Translate(-camera.transform.position.x, -camera.transform.position.y, -5f-camera.transform.position.z, Space.World);
				camera.transform.rotation = Quaternion.identity;
                                if (camera.GetComponent<Skybox>()) GameObject.Destroy(camera.GetComponent<Skybox>());
			}
                        private void resetZoom (GameObject gObj) {
                                if (gObj && _listDefaultFieldOfView.ContainsKey(gObj)) {
                                        gObj.camera.fieldOfView = _listDefaultFieldOfView[gObj];
                                }
                        }
                        /// <summary>
                        /// The tracked object is forgotten but not unparented.
                        /// </summary>
                        public void reset() {
				_listCamera.Clear();
                                _listDefaultFieldOfView.Clear();
                                _listDefaultRect.Clear();
                                _sticked = null;
                        }

                        public GameObject stickedGameObject { get { return _sticked; } }

		}

	}

}
