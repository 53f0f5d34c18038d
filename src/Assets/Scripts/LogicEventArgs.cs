/*
 * Requests a move to the next or the previous frame, with a frame id.
 */
using System;

public class LogicEventArgs : EventArgs
{
	public enum Type
	{
		goNextFrame,
		goBackFrame
	}

	public Type type;
	public int frameId;

	public LogicEventArgs(Type type)
	{
		this.type = type;
	}
}
