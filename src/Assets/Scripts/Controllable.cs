/*
 * Describes a controllable object by its type and by two arrays of viewpoint objects, fixed and
 * following, which callers read by index.
 */
using UnityEngine;
using System;

public class Controllable : MonoBehaviour {
	public enum ViewPointType {
		None,
		Fixed,
		Following
	}

	public enum Type {
		None,
		Boat,
	}

	public Type _type;
	public GameObject[] _listFixedViewPoint;
	public GameObject[] _listFollowingViewPoint;

	public int fixedViewPointCount {
		get{return _listFixedViewPoint.Length;}
	}

	public int followingViewPointCount {
		get{return _listFollowingViewPoint.Length;}
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public GameObject getFixedViewPoint(int id) {
		// An id at or beyond the array length returns null instead of an index error, and the
		// following getter does the same.
		if (_listFixedViewPoint.Length <= id)
			return null;
		return _listFixedViewPoint[id];
	}
	public GameObject getFollowingViewPoint(int id) {
		if (_listFollowingViewPoint.Length <= id)
			return null;
		return _listFollowingViewPoint[id];
	}
}
