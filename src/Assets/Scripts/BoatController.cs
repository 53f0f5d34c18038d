/*
 * Steers a controlled object toward touched points. The point is raycast into the world, the
 * object turns toward the hit, and the main camera, which carries the object, advances along the
 * object's heading. The heading is the object's local back axis with its vertical part removed, so
 * the motion stays horizontal.
 */
using UnityEngine;

public class BoatController : IController {
	private float _angleSpeed;
	private float _speed;

	public BoatController() {
		_angleSpeed = 25.0f;
		_speed = 10.0f;
	}

	/// <summary>
	/// Returns +1 when targetDir lies clockwise of fwd seen from above, -1 when it lies
	/// counterclockwise, and 0 when the two are aligned or opposite. The sign matches the turn
	/// direction of a positive Rotate around up.
	/// </summary>
	private float computeLeftRightIndicator(Vector3 fwd, Vector3 targetDir, Vector3 up) {
		Vector3 right = Vector3.Cross(fwd, targetDir);
		float dir = Vector3.Dot(right, up);
		if (dir > 0.0f) {
			return 1.0f;
		}else if (dir < 0.0f) {
			return -1.0f;
		}else {
			return 0.0f;
		}
	}

	private void tryMove(Vector2 point, float time, MyModel.Scene scene) {
		Ray ray;
		RaycastHit hit;

		// Touch points measure y from the top, so y is flipped into screen coordinates before the
		// ray is built.
		ray = scene.mainCamera.camera.ScreenPointToRay (new Vector3(point.x,Screen.height-point.y,0));
		hit = new RaycastHit();
		Debug.DrawRay(ray.origin, ray.direction*1000.0f, Color.red);
		if (Physics.Raycast(ray, out hit, 1000.0f)) {
			Vector3 destination;
			Vector3 cameraDestination;
			Vector3 objPos;
			Vector3 objFwd;
			Vector3 destSubObjPos;
			float angle;
			float indicator;
			float distance;

			destination = hit.point;
			cameraDestination = destination - scene.mainCamera.transform.position;
			cameraDestination.y = 0;
			objPos = scene.cameras.stickedGameObject.transform.position;
			objFwd = scene.cameras.stickedGameObject.transform.TransformDirection(Vector3.back);
			objFwd.y = 0;

			destSubObjPos = destination - objPos;
			destSubObjPos.y = 0;
			angle = Vector3.Angle(objFwd, destSubObjPos);
			indicator = computeLeftRightIndicator(objFwd, destSubObjPos, scene.cameras.stickedGameObject.transform.TransformDirection(Vector3.up));

			distance = Vector3.Distance(destination, objPos);

			Debug.DrawRay(scene.cameras.stickedGameObject.transform.position, objFwd*1000.0f, Color.yellow);
			Debug.DrawRay(objPos, destSubObjPos*1000.0f, Color.green);

			// The turn step is capped at the remaining angle so the object never turns past the
			// target. Speed falls linearly with the angle: at 90 degrees with time 0.02, the
			// object turns 0.5 degrees and moves 10*0.02*0.5 = 0.1 units.
			float decalAngle = _angleSpeed*time;
			if ((angle - decalAngle) < 0) {
				decalAngle = angle;
			}
			decalAngle = decalAngle*indicator;
			float speed = _speed * time * ((180.0f-angle) / 180.0f);
			scene.cameras.stickedGameObject.transform.Rotate(Vector3.up, decalAngle);
			scene.mainCamera.gameObject.transform.Translate(objFwd*speed, Space.World);
		}
	}
	

	public void onAutoForward(MyModel.Scene scene) {
		if (scene.cameras.stickedGameObject) {
			Vector3 cDir;
			Vector3 dir;
			Vector3 pos;
			float speed;

			dir = scene.cameras.stickedGameObject.transform.TransformDirection(Vector3.back);
			dir.y = 0;
			speed = _speed * Time.deltaTime;
			scene.mainCamera.gameObject.transform.Translate(dir*speed, Space.World);
		}
	}
	public void onStopAutoForward(MyModel.Scene scene) {

	}
	public void onDragMove(Vector2 oPoint, Vector2 dPoint, float time, MyModel.Scene scene) {
		tryMove(oPoint, time, scene);
	}
	public void onDrag2Move(Vector2 oPoint, Vector2 dPoint, float time, MyModel.Scene scene) {
		float horizontal;
		float vertical;

		horizontal = (oPoint.x - dPoint.x)*2000*time;
		vertical = (oPoint.y - dPoint.y)*2000*time;


		// The object is detached so it does not turn with the camera. It is reattached afterwards
		// so later camera moves still carry it.
		scene.cameras.stickedGameObject.transform.parent = null;
		scene.mainCamera.transform.Rotate (new Vector3 (0, -horizontal, 0), 1.0f, Space.World);
		scene.mainCamera.transform.Rotate (new Vector3 (vertical, 0, 0), 1.0f, Space.Self);
		scene.cameras.stickedGameObject.transform.parent = scene.mainCamera.transform;
	}
	public void onDragStay(Vector2 point, float time, MyModel.Scene scene) {
		tryMove(point, time, scene);
	}
}
