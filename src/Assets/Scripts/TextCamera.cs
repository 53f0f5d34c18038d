using UnityEngine;

public class TextCamera : MonoBehaviour {
    public bool runtimeRenderActivation;

    // Use this for initialization
    void Awake () {
        // Enables the camera at startup only when runtimeRenderActivation is set; a camera already
        // enabled is left alone.
        if(!gameObject.camera.enabled && runtimeRenderActivation) {
            gameObject.camera.enabled = true;
        }
    }


    void OnApplicationQuit() {
        // Nous activons le script car cette methode l'appel ainsi quand la camera est deja desactive et que nous la desactivons
        // cela entraine un bug.
        if(gameObject.camera.enabled && runtimeRenderActivation) {
            gameObject.camera.enabled = false;
        }
    }
}
