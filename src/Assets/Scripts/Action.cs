/*
 * Scene component carrying an action's id, category, entitle and resolved flag. Calling
 * setResolved hands the action to its assigned ActionResolver, which does the marking and raises
 * the events.
 */
using UnityEngine;

public class Action : MonoBehaviour {
	public int _id;
	public string _category;
	public string _entitle;
	private bool _isResolved;
	private ActionResolver _resolver;

	public int id {
		get {return _id;}
		set {_id = value;}
	}

	public string category {
		get {return _category;}
		set {_category = value;}
	}

	public string entitle {
		get {return _entitle;}
		set {_entitle = value;}
	}

	public bool isResolved {
		get {return _isResolved;}
		set {_isResolved = value;}
	}

	public ActionResolver resolver {
		get {return _resolver;}
		set {_resolver = value;}
	}

	// Use this for initialization
	void Awake () {
		// Awake clears the resolver, so a resolver has to be assigned after this object has awoken
		// or it is lost.
		_isResolved = false;
		_resolver = null;
	}

	// Update is called once per frame
	void Update () {

	}

	public void setResolved() {
		// Without a resolver the call does nothing, and isResolved stays false.
		if (_resolver == null) {
			return;
		}
		_resolver.setResolved(this);
	}

}
