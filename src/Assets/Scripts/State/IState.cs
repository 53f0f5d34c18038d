/// <summary>
/// The contract of a player state. StateManager calls exit on the old state and enter on the new
/// one when it switches, and onFrameChange when a new frame keeps the same state. The remaining
/// hooks cover frame loading, language change, per-frame update and drawing, plus one handler per
/// input gesture, each given the model and the view.
/// </summary>
public interface IState
{
	void enter(MyModel model, MyView view);
	void exit(MyModel model, MyView view);

	void onFrameChange(MyModel model, MyView view);
	void onFrameLoaded(MyModel model, MyView view);
	void onLanguageChange(MyModel model, MyView view);

	void onUpdate(MyModel model, MyView view);
	void onUpdateView(MyModel model, MyView view);

	void onInputDragStart(InputEventArgs args, MyModel model, MyView view);
	void onInputDragMove(InputEventArgs args, MyModel model, MyView view);
	void onInputDragEnd(InputEventArgs args, MyModel model, MyView view);
	void onInputDrag2Move(InputEventArgs args, MyModel model, MyView view);
	void onInputMouseLeftClick(InputEventArgs args, MyModel model, MyView view);
	void onInputMouseLeft2Click(InputEventArgs args, MyModel model, MyView view);
	void onInputMouseRightClick(InputEventArgs args, MyModel model, MyView view);
	void onInputMouseLeftStationnary(InputEventArgs args, MyModel model, MyView view);
	void onInputZoomIn(InputEventArgs args, MyModel model, MyView view);
	void onInputZoomOut(InputEventArgs args, MyModel model, MyView view);
	void onInputLongPress(InputEventArgs args, MyModel model, MyView view);
}
