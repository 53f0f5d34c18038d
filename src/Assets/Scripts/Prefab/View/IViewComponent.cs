/*
 * A node in a tree of view components: it can block input for its parent, hears fullscreen
 * transitions, draws and updates each frame, and holds child components.
 */
using UnityEngine;

public interface IViewComponent
{
	bool stopParentInput(InputEventArgs.Type inputType, Vector2 screenInputPosition);

	void onGoToFullscreen(MyModel model, MyModel.Display.FullscreenRequest request);
	void onGoToUnfullscreen(MyModel model, MyModel.Display.FullscreenRequest request);
	void onFullscreenRequestComplete(MyModel model, MyModel.Display.FullscreenRequest request);

	void updateView(MyModel model, MyView view);
	void update(MyModel model);

	void add(IViewComponent component);
	void remove(IViewComponent component);
}
