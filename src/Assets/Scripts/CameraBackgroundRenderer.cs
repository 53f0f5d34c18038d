/*
 * Places this object just inside the far clip plane of its parent's camera and scales it to the
 * camera's pixel size. When the parent has no camera, nothing is set up and calibrate is not
 * called from here.
 */
using UnityEngine;

public class CameraBackgroundRenderer : MonoBehaviour {
	private bool _hasSkyBox;
	private bool _initSuccess;
	private Camera _camera;

	// Use this for initialization
	void Start () {
		_initSuccess = false;
		_hasSkyBox = false;
		_camera = null;
		if (!_initSuccess && gameObject.transform.parent != null) {
			if (gameObject.transform.parent.gameObject.camera) {
				_camera = gameObject.transform.parent.gameObject.camera;
				_initSuccess = true;
				calibrate();
			}else {
				_initSuccess = false;
			}
		}else {
			_initSuccess = false;
		}
	}

	public void calibrate() {
		float herizontal;
		float vertical;
		float decal;

		// d is 99% of the far distance offset by the camera's z: a far plane of 1000 with camera z
		// of -10 gives 980. The translation below moves this object's world z to exactly d.
		float d = _camera.farClipPlane - _camera.farClipPlane*0.01f +_camera.transform.position.z;
		Vector2 widthHeight;

		widthHeight = new Vector2(_camera.rect.width*Screen.width, _camera.rect.height*Screen.height);
		
		Vector2 horizontalVertical;
		Vector3 point1 = _camera.ScreenToWorldPoint(new Vector3(0, 0, d));
		Vector3 point2 = _camera.ScreenToWorldPoint(new Vector3(0, widthHeight.y, d));

		horizontalVertical = new Vector2();
		horizontalVertical.y = point1.y - point2.y;
		point1 = _camera.ScreenToWorldPoint(new Vector3(0, 0, d));
		point2 = _camera.ScreenToWorldPoint(new Vector3(widthHeight.x, 0, d));
		horizontalVertical.x = point1.x - point2.x;

		Vector3 decalV = new Vector3(0, 0, d-gameObject.transform.position.z);

		decal = _camera.farClipPlane/1000;
		
		gameObject.transform.Translate(decalV, Space.World);
		// The scale multiplies the camera rect in pixels by farClipPlane/1000 and by an
		// aspect-based factor. A full 1024x768 screen at aspect 1.333 with a far plane of 1000
		// gives about 177.5 by 133.1.
		gameObject.transform.localScale = new Vector3(widthHeight.x*decal*(0.16f+(_camera.aspect*0.01f)), 1, widthHeight.y*decal*(0.16f+(_camera.aspect*0.01f)));
	}
}
