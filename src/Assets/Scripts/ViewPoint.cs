/*
 * Normalizes _rotation at Start: each negative component gets 360 added once, then all are rounded
 * to whole degrees, so -90.4 becomes 269.6 and then 270.
 */
using UnityEngine;

public class ViewPoint : MonoBehaviour {
    public Vector3 _rotation;

    void Start() {
        if(_rotation.x < 0) {
            _rotation.x = _rotation.x + 360;
        }

        if(_rotation.y < 0) {
            _rotation.y = _rotation.y + 360;
        }

        if(_rotation.z < 0) {
            _rotation.z = _rotation.z + 360;
        }

        _rotation.x = Mathf.Round(_rotation.x);
        _rotation.y = Mathf.Round(_rotation.y);
        _rotation.z = Mathf.Round(_rotation.z);
    }
}
