/*
 * Camera control for free flight: a one-finger drag pans the main camera through the scene's
 * camera manager and a two-finger drag rotates it. Auto-forward and drag-stay do nothing.
 */
using UnityEngine;

public class FlyModeController : IController {
	public FlyModeController() {
	}

	public void onAutoForward(MyModel.Scene scene) {
	}
	public void onStopAutoForward(MyModel.Scene scene) {

	}
	public void onDragMove(Vector2 oPoint, Vector2 dPoint, float time, MyModel.Scene scene) {
		
		float horizontal;
		float vertical;

		// Drag deltas are scaled by elapsed time and negated when passed on, so the pan follows
		// dPoint minus oPoint.
		horizontal = (oPoint.x - dPoint.x)*5.0f*time;
		vertical = (oPoint.y - dPoint.y)*5.0f*time;
		scene.cameras.move(MyModel.Scene.CameraManager.Select.Main, -horizontal, -vertical);
	}
	public void onDrag2Move(Vector2 oPoint, Vector2 dPoint, float time, MyModel.Scene scene) {
		float horizontal;
		float vertical;

		horizontal = (oPoint.x - dPoint.x)*2000*time;
		vertical = (oPoint.y - dPoint.y)*2000*time;


		scene.cameras.rotate(MyModel.Scene.CameraManager.Select.Main, vertical, -horizontal, 0, 1.0f);
	}
	public void onDragStay(Vector2 point, float time, MyModel.Scene scene) {
	}
}
