/*
 * Makes this object face the main camera like a billboard. Awake records each direct child's world
 * rotation, moves the children to the IgnoreLight layer and gives each a fixed local rotation, and
 * every Update aligns this transform with the camera's orientation. On destroy or quit the
 * recorded rotations are written back to the children.
 */
using UnityEngine;
using System.Collections.Generic;

public class MyFaceCamera : MonoBehaviour {
    #region members
    private GameObject _parent;
    private GameObject _camera;

    private Dictionary<Transform,Quaternion> _listOriginalOrientation;
    #endregion members

	// Use this for initialization
    #region monoBehaviour
    void Awake () {
        _parent = getParent();

        _camera = GameObject.FindGameObjectWithTag("MainCamera");

        _listOriginalOrientation = new Dictionary<Transform, Quaternion>();

        foreach (Transform child in transform)
        {
            MyLayer.applyLayer(MyLayer.IgnoreLight, child.gameObject);

            Vector3 rotation;

            // The original rotation is saved before it is overwritten so resetChild can restore
            // it.
            saveChild(child);
            child.rotation = Quaternion.identity;
            child.localRotation = Quaternion.identity;

            rotation = new Vector3(90, 180, 0);
            child.Rotate(rotation, Space.Self);
        }
	}
	
    // Update is called once per frame
	void Update () {
       
        // An empty dictionary means no children existed in Awake, so nothing is turned.
        if (_listOriginalOrientation.Count >0 && _camera != null)
        {
            // Looks along the camera's forward with the camera's up, copying its rotation rather
            // than pointing at the camera position.
            transform.LookAt(transform.position + _camera.transform.rotation * Vector3.forward, _camera.transform.rotation * Vector3.up);
        }
	}

    void OnDestroy() {
        resetAllChild();
    }

    void OnApplicationQuit() {
        resetAllChild();
    }
    #endregion monoBehaviour

    #region method
    GameObject getParent() {
        GameObject parent = gameObject;

        // Walks up to the nearest ancestor tagged Target, starting with this object; returns null
        // when the root is reached without one.
        while(parent.transform.parent != null && parent.tag != "Target") {
            parent = parent.transform.parent.gameObject;
        }

        if(parent.tag != "Target") {
            parent = null;
        }
        return parent;
    }

    private void resetAllChild()
    {
        foreach (Transform child in transform)
        {
            resetChild(child);
        }
    }

    private void resetChild(Transform child)
    {
        if (_listOriginalOrientation.ContainsKey(child))
        {
            child.rotation = _listOriginalOrientation[child];
        }
    }

    private void saveChild(Transform child)
    {
        _listOriginalOrientation.Add(child, child.rotation);
    }
    #endregion method
}
