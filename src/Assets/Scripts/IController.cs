/*
 * Callbacks a controller receives when auto-forward starts or stops, for one- and two-point drags
 * and for a press held still, each given the scene.
 */
using UnityEngine;

public interface IController {
	void onAutoForward(MyModel.Scene scene);
	void onStopAutoForward(MyModel.Scene scene);
	void onDragMove(Vector2 oPoint, Vector2 dPoint, float time, MyModel.Scene scene);
	void onDrag2Move(Vector2 oPoint, Vector2 dPoint, float time, MyModel.Scene scene);
	void onDragStay(Vector2 point, float time, MyModel.Scene scene);
}
