/*
 * Logs each collision enter and stay on this object. Its trigger handlers look up the object
 * tagged GameController and that object's MyController component.
 */
using UnityEngine;

public class CameraColliderController : MonoBehaviour {
	public CameraColliderController() {
	}

	private void OnCollisionEnter(Collision collision) {
		Debug.Log("OnCollisionEnter()");
	}

	private void OnCollisionStay(Collision collision) {
		Debug.Log("OnCollisionStay()");
	}

	private void OnTriggerEnter(Collider other) {
		GameObject singleton;

		// The assignment inside the condition relies on Unity's object-to-bool conversion, so the
		// branch runs only when a tagged object exists.
		if (singleton = GameObject.FindGameObjectWithTag("GameController")) {
			MyController controllerInstance;

			if ((controllerInstance = singleton.GetComponent<MyController>()) != null) {
			}
		}
	}

	private void OnTriggerStay(Collider other) {
		GameObject singleton;

		if (singleton = GameObject.FindGameObjectWithTag("GameController")) {
			MyController controllerInstance;

			if ((controllerInstance = singleton.GetComponent<MyController>()) != null) {
			}
		}
	}
}
