/*
 * Carries one input event: its Type, an origin and a destination point, a vector delta, a float
 * delta, a time and the sending component. Only type is set by the constructor.
 */
using System;
using UnityEngine;

public class InputEventArgs : EventArgs
{
	public enum Type
	{
		MouseLeftClick,
		MouseLeft2Click,
		MouseRightClick,
		MouseMiddleClick,
		MouseLeftStay,
		DragStart,
		DragMove,
		DragRightMove,
		DragEnd,
		Drag2Move,
		ZoomStart,
		ZoomIn,
		ZoomOut,
		ZoomEnd,
		TextZoomIn,
		TextZoomOut,
		RotationStart,
		Rotation,
		RotationEnd,
		LongPress,
		LongPress3,
		ToggleFullscreen
	}

	public Type type;
	public Vector2 oPoint;
	public Vector2 dPoint;
	public Vector2 delta;
	public float fDelta;
	public float time;
	public IViewComponent senderComponent;

	public InputEventArgs(Type type)
	{
		this.type = type;
	}
}
