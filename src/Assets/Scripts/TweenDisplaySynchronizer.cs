using UnityEngine;

/**
 *  Relays the callbacks of a display tween (the "onstart", "onupdate" and "oncomplete" entries of
 *  the request's hashtables) to the controller, with the fullscreen request it animates.
 */
public class TweenDisplaySynchronizer : MonoBehaviour {
	private GameObject _controller;
	private MyModel.Display.FullscreenRequest _request;

	public void init(GameObject controller, MyModel.Display.FullscreenRequest request) {
		_controller = controller;
		_request = request;
	}

	public void onStart() {
		_controller.GetComponent<MyController>().onTweenDisplayStart(_request);
	}

	public void onUpdate(Rect newRect) {
		_controller.GetComponent<MyController>().onTweenDisplayUpdate(newRect, _request);
	}

	public void onComplete() {
		_controller.GetComponent<MyController>().onTweenDisplayComplete(_request);
	}
}
