using UnityEngine;

/// <summary>
/// Forwards Unity's message callbacks to abstract public hooks that subclasses implement.
/// </summary>
public abstract class Activator : MonoBehaviour {
	// Use this for initialization
	public abstract void onEnable();
	// Update is called once per frame
	public abstract void onUpdate();
	public abstract void onGUI();
	public abstract void onTapActivate();

	private void OnEnable() {
		onEnable();
	}
	private void Update() {
		onUpdate();
	}
	private void OnGUI() {
		onGUI();
	}
	private void OnTapActivate() {
		onTapActivate();
	}
}
