/*
 * Tracks which ids in a fixed list have been resolved. Each Action forwards itself to setResolved,
 * which records a listed id once and raises a static event either when the whole set is complete
 * or when the id is not listed. Because the events are static, one subscriber hears every resolver
 * in the scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActionResolver : MonoBehaviour {
	public int[] _actionToResolve;
	public List<int> _listResolvedAction;

	/// <summary>
	/// Only distinct listed ids are ever added, so the counts match once every listed id is
	/// recorded: with {4, 7}, resolving 7 and then 4 gives 2 == 2.
	/// </summary>
	public bool allResolved {
		get {
			return _actionToResolve.Length == _listResolvedAction.Count;
		}
	}

	public static event OnAllResolvedHandler OnAllResolved;
	public static event OnResolvedUnusedActionHandler OnResolvedUnusedAction;
	public delegate void OnAllResolvedHandler(ActionResolver resolver);
	public delegate void OnResolvedUnusedActionHandler(Action action);

	internal static void RaiseOnAllResolved(ActionResolver resolver) {
		if (OnAllResolved != null)
			OnAllResolved(resolver);
	}
	internal static void RaiseOnResolvedUnusedAction(Action action) {
		if (OnResolvedUnusedAction != null)
			OnResolvedUnusedAction(action);
	}

	// Use this for initialization
	void Start () {
		// The list is created in Start, so setResolved must not run before this component has
		// started.
		_listResolvedAction = new List<int>();
	}

	// Update is called once per frame
	void Update () {

	}

	public void setResolved(Action action) {
		action.isResolved = true;

		bool isAnUsefullAction = resolveActionById(action.id);
		// Resolving a listed id a second time passes both tests without matching and raises
		// nothing.
		if (isAnUsefullAction && !_listResolvedAction.Contains(action.id)) {
			_listResolvedAction.Add(action.id);
			if (allResolved) {
				RaiseOnAllResolved(this);
			}
		}else if (!isAnUsefullAction) {
			RaiseOnResolvedUnusedAction(action);
		}
	}

	public bool resolveActionById(int id) {
		for (int i=0 ; i<_actionToResolve.Length ; i++) {
			if (_actionToResolve[i] == id) {
				return true;
			}
		}
		return false;
	}

}
