/*
 * Keeps an ordered, duplicate-free list of pie-menu widgets and forwards drawing, language and
 * close calls to each in insertion order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PieMenuWidgetContainer
{

	private List<PieMenuWidget> _listWidget;
	
	public PieMenuWidgetContainer()
	{
		_listWidget = new List<PieMenuWidget>();
	}
	
	/// <summary>
	/// Duplicates are ignored, so a widget is drawn and polled once however often it is added.
	/// </summary>
	public void addWidget(PieMenuWidget widget)
	{
		if (!_listWidget.Contains(widget))
		{
			_listWidget.Add (widget);
		}
	}
	
	public void removeWidget(PieMenuWidget widget)
	{
		if (_listWidget.Contains(widget))
		{
			_listWidget.Remove (widget);
		}
	}

	/// <summary>
	/// Returns the first widget in insertion order whose hasChanged is true, or null when none
	/// changed; call it after onGUI and before onClose, which clears the flags.
	/// </summary>
	public PieMenuWidget getModifiedWidget()
	{
		foreach (PieMenuWidget widget in _listWidget)
		{
			if (widget.hasChanged ())
			{
				return widget;
			}
		}
		return null;
	}

	public void setLanguage(string language)
	{
		foreach (PieMenuWidget widget in _listWidget)
		{
			widget.lang = language;
		}
	}

	/// <summary>
	/// Every widget receives the same rect and size and is laid out after the previous one in the
	/// current GUILayout group.
	/// </summary>
	public void onGUI(Rect displayRect, Vector2 widgetSize, bool useInternationalisation)
	{
		foreach (PieMenuWidget widget in _listWidget)
		{
			widget.onGUI (displayRect, widgetSize, useInternationalisation);
		}
	}

	public void onClose()
	{
		foreach (PieMenuWidget widget in _listWidget)
		{
			widget.onClose();
		}
	}

	//-------------------------------------------------------------------- Set/Get

	public List<PieMenuWidget> listWidget
	{
		get{ return _listWidget;}
	}
}
