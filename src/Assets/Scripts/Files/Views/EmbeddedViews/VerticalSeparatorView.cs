/*
 * Keeps the border between the 3D area and the data column under the mouse. onUpdateView draws the
 * separator and remembers the drawn rect, or an empty one while a pie menu is open or either panel
 * is fullscreen. A drag that begins inside that rect sends every move to moveBorder. moveBorder
 * clamps the position, then resizes or shifts each display rect touching the old border,
 * recomputes both camera viewports and repoints the fullscreen requests. Drag end lays the frame
 * text out again once, and only if the border actually moved.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 *  The separator drawn on the border between the 3D area and the data column.
 *  Dragging it moves that border: the display rects on each side of it, the buttons lying on it
 *  and the camera rects, and the fullscreen requests that go back to them.
 */
public class VerticalSeparatorView : IViewComponent
{
	/// <summary>
	/// Share of display.screen.x kept on each side of the border: with screen.x 1280 the border
	/// stays between 256 and 1024.
	/// </summary>
	private static float BorderMinRatio = 0.2f;

	private string SkinSeparator = "vertical-separator";

	private MyModel _model;
	/// <summary>
	/// True only for a drag that began inside the last drawn separator; while true, moves reach
	/// moveBorder and stopParentInput claims every input.
	/// </summary>
	private bool _dragStart;
	/// <summary>
	/// Set by moveBorder so the costly text reload runs once at drag end, not on every move.
	/// </summary>
	private bool _borderMoved;
	/// <summary>
	/// In GUI coordinates (top-left origin); an empty Rect while hidden, so Contains fails and no
	/// drag can start.
	/// </summary>
	private Rect _lastDrawRect;
	private List<IViewComponent> _components;

	public VerticalSeparatorView(MyModel model)
	{
		_model = model;
		_dragStart = false;
		_borderMoved = false;
		_lastDrawRect = new Rect();
		_components = new List<IViewComponent>();
	}

	#region events

	public void onDragBeginDetected(Vector2 fingerPos, Vector2 startPos)
	{
		// fingerPos has a bottom-left origin and is flipped to GUI y: at screen height 720, a
		// finger at y 700 is tested at y 20.
		_dragStart = _lastDrawRect.Contains(new Vector2(fingerPos.x, Screen.height - fingerPos.y));
	}

	public void onDragMoveDetected(Vector2 fingerPos, Vector2 delta)
	{
		if (!_dragStart) return;

		moveBorder(_model, fingerPos.x);
	}

	public void onDragEndDetected(Vector2 fingerPos)
	{
		if (!_dragStart) return;

		// Cleared before the reload, so a drag that ends without moving the border leaves no
		// pending reload.
		_dragStart = false;

		// the text is laid out again in its new column
		if (_borderMoved)
		{
			_borderMoved = false;
			_model.scene.reloadFrameText(_model, _model.controller.view);
		}
	}

	#endregion

	#region border

	private void moveBorder(MyModel model, float x)
	{
		MyModel.Display display = model.display;
		// The old border is the left edge of the data column's middle rect; every other rect is
		// matched against this value.
		float border = display.dataMiddleRect.x;

		x = Mathf.Clamp(x, display.screen.x * BorderMinRatio, display.screen.x * (1 - BorderMinRatio));
		// Moves under one pixel are dropped, leaving _borderMoved unset: with the border at 900, x
		// 900.6 changes nothing.
		if (Mathf.Abs(x - border) < 1) return;

		// the areas on each side
		display.dynRect = replace(display, display.dynRect, resize(display.dynRect, border, x));
		// Resized without replace, so fullscreen requests are not pointed at the new dynConstRect.
		display.dynConstRect = resize(display.dynConstRect, border, x);
		display.dynTopRect = replace(display, display.dynTopRect, resize(display.dynTopRect, border, x));
		display.dynBottomRect = replace(display, display.dynBottomRect, resize(display.dynBottomRect, border, x));
		display.dynBottomAreaRect = replace(display, display.dynBottomAreaRect, resize(display.dynBottomAreaRect, border, x));
		display.dataRect = replace(display, display.dataRect, resize(display.dataRect, border, x));
		display.dataTopRect = replace(display, display.dataTopRect, resize(display.dataTopRect, border, x));
		display.dataMiddleRect = replace(display, display.dataMiddleRect, resize(display.dataMiddleRect, border, x));
		display.dataBottomRect = replace(display, display.dataBottomRect, resize(display.dataBottomRect, border, x));
		display.dataTitlePreviewRect = replace(display, display.dataTitlePreviewRect, resize(display.dataTitlePreviewRect, border, x));

		// the data column's areas, drawn inside its groups, take its width
		display.dataTopAreaRect = replace(display, display.dataTopAreaRect, withWidth(display.dataTopAreaRect, display.dataTopRect.width));
		// These widths are copied from the column rects resized just above, so those must be
		// updated first.
		display.dataMiddleAreaRect = replace(display, display.dataMiddleAreaRect, withWidth(display.dataMiddleAreaRect, display.dataMiddleRect.width));
		display.dataBottomAreaRect = replace(display, display.dataBottomAreaRect, withWidth(display.dataBottomAreaRect, display.dataBottomRect.width));

		// the buttons on the border
		display.dynExtendButtonRect = replace(display, display.dynExtendButtonRect, shift(display.dynExtendButtonRect, border, x));
		display.dataExtendButtonRect = replace(display, display.dataExtendButtonRect, shift(display.dataExtendButtonRect, border, x));
		// Not passed through replace; this is the rect onUpdateView draws next.
		display.verticalSeparatorRect = shift(display.verticalSeparatorRect, border, x);

		// the cameras, in screen ratio
		float ratio = x / display.screen.x;
		// The viewports use 0..1 screen ratios. With x 960 and screen.x 1280 the ratio is 0.75:
		// cameraRect keeps its x and ends at 0.75, and a camera2Rect at x 0.7, width 0.3 becomes x
		// 0.75, width 0.25, keeping its right edge.
		Rect cameraRect = new Rect(display.cameraRect.x, display.cameraRect.y, ratio - display.cameraRect.x, display.cameraRect.height);
		Rect camera2Rect = new Rect(ratio, display.camera2Rect.y, display.camera2Rect.x + display.camera2Rect.width - ratio, display.camera2Rect.height);

		// The main camera is moved only while its rect still equals the stored cameraRect; a main
		// camera showing any other rect keeps it.
		if (model.scene.mainCamera && model.scene.mainCamera.camera.rect == display.cameraRect)
		{
			model.scene.cameras.setRect(MyModel.Scene.CameraManager.Select.Main, cameraRect);
		}
		model.scene.cameras.setRect(MyModel.Scene.CameraManager.Select.Secondary, camera2Rect);

		// Stored only after setRect, because the test above compares against the old cameraRect.
		display.cameraRect = replace(display, display.cameraRect, cameraRect);
		display.camera2Rect = replace(display, display.camera2Rect, camera2Rect);

		_borderMoved = true;
	}

	// an area ending on the border follows it with its right side, an area starting on it with its left side
	private Rect resize(Rect rect, float border, float x)
	{
		float shiftX = x - border;

		// The 1 px tolerance absorbs rounding. The right edge is tested first: with border 900 and
		// x 960, a rect at x 0 width 900 becomes width 960, and a rect at x 900 width 380 becomes
		// x 960 width 320.
		if (Mathf.Abs(rect.x + rect.width - border) <= 1)
		{
			return new Rect(rect.x, rect.y, rect.width + shiftX, rect.height);
		}
		if (Mathf.Abs(rect.x - border) <= 1)
		{
			return new Rect(rect.x + shiftX, rect.y, rect.width - shiftX, rect.height);
		}
		return rect;
	}

	// a button lying on the border moves with it
	private Rect shift(Rect rect, float border, float x)
	{
		// The rect counts as on the border when the border lies in its horizontal span widened by
		// 1 px on each side; it then moves by x - border and keeps its width.
		if (rect.x - 1 <= border && border <= rect.x + rect.width + 1)
		{
			return new Rect(rect.x + x - border, rect.y, rect.width, rect.height);
		}
		return rect;
	}

	private Rect withWidth(Rect rect, float width)
	{
		return new Rect(rect.x, rect.y, width, rect.height);
	}

	// the fullscreen requests that go back to the old rect now go back to the new one
	private Rect replace(MyModel.Display display, Rect oldRect, Rect newRect)
	{
		// When nothing changed, the scan of the requests is skipped.
		if (oldRect == newRect) return newRect;

		foreach (MyModel.Display.FullscreenRequest request in display.listFullscreenRequest)
		{
			// Matches on exact Rect equality with the old value; requests with no component are
			// skipped.
			if (request.component != null && request.outRect == oldRect)
			{
				display.setOutRect(request.component, request.id, newRect);
			}
		}
		return newRect;
	}

	#endregion

	public bool stopParentInput(InputEventArgs.Type inputType, Vector2 screenInputPosition)
	{
		// During a drag every input is claimed wherever it is; otherwise only inputs inside the
		// drawn separator, after the same y flip.
		return _dragStart || _lastDrawRect.Contains(new Vector2(screenInputPosition.x, Screen.height - screenInputPosition.y));
	}

	public void onUpdateView(MyModel model, MyView view)
	{
		// Hidden while a pie menu is open or the data view or dynamic panel is fullscreen; the
		// empty rect then switches off hit tests and drag starts.
		if (model.pieMenu.oneIsOpen
		    || model.display.isComponentFullscreen(view.marketDataView)
		    || model.display.isComponentFullscreen(view.dynamicPannel))
		{
			_lastDrawRect = new Rect();
			return;
		}

		_lastDrawRect = model.display.verticalSeparatorRect;
		// The label has no text, so only the skin style draws the bar.
		GUI.Label(_lastDrawRect, string.Empty, GUI.skin.GetStyle(SkinSeparator));
	}

	public void onGoToFullscreen(MyModel model, MyModel.Display.FullscreenRequest request) {}
	public void onGoToUnfullscreen(MyModel model, MyModel.Display.FullscreenRequest request) {}
	public void onFullscreenRequestComplete(MyModel model, MyModel.Display.FullscreenRequest request) {}

	/// <summary>
	/// Draws itself before its children; update only forwards to the children.
	/// </summary>
	public void updateView(MyModel model, MyView view)
	{
		onUpdateView(model, view);

		foreach (IViewComponent component in _components)
		{
			component.updateView(model, view);
		}
	}

	public void update(MyModel model)
	{
		foreach (IViewComponent component in _components)
		{
			component.update(model);
		}
	}

	public void add(IViewComponent component)
	{
		_components.Add(component);
	}

	public void remove(IViewComponent component)
	{
		_components.Remove(component);
	}
}
