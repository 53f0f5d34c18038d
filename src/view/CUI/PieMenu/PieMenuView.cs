/*
 * Draws an open pie menu each GUI pass: one button per item, a rotating close button in the centre
 * and, when an item is selected, that item's expanded panel. Clicks are buffered while drawing and
 * applied afterwards. Clicking a new item selects it, clicking the selected item deselects it, and
 * clicking the centre with no item clicked closes the menu. It also sums horizontal drag distance
 * for drags that start and move inside its last draw rectangle, and draws its child components
 * after itself.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PieMenuView : IViewComponent
{
	private PieMenu							_pieMenu;
	
	/// <summary>
	/// Sum of horizontal drag deltas since a drag began inside the draw rect; reset to zero when
	/// the drag ends.
	/// </summary>
	private float							_dragDelta;
	private float							_pendingDrag;
	public string							SkinSectionButton							= "pie-menu-button";				//	selected pie menu item.
	public string							SkinButton									= "pie-menu-section-button";		//	pie menu item icon.
	private bool							_dragStart;
	
	private Rect							_lastDrawRect;
	private List<IViewComponent>			_components;

	public PieMenuView(MyModel model)
	{
		_pieMenu 	= null;
		_components = new List<IViewComponent> ();
	}
	
	public void setPieMenu(PieMenu pm)
	{
		_pieMenu = pm;
	}
	
	public void onDragBeginDetected(Vector2 position, Vector2 delta)
	{
		// Input positions have their origin at the bottom left while GUI rects use the top left,
		// so y is flipped before the hit test.
		Vector2	screenPosition = new Vector2(position.x, Screen.height-position.y);

		if (_lastDrawRect.Contains(screenPosition))
		{
			_dragStart = true;
		}
	}
	
	public void onDragMoveDetected(Vector2 position, Vector2 delta)
	{
		if (false == _dragStart)
		{
			return;
		}

		Vector2	screenPosition = new Vector2(position.x, Screen.height-position.y);

		if (!_lastDrawRect.Contains(screenPosition))
		{
			return;
		}

		// Movement outside the rect is dropped but does not end the drag, so moving back inside
		// resumes accumulating.
		_dragDelta	        += delta.x;
	}
	
	public void onDragEndDetected(Vector2 position)
	{
		_dragDelta		= 0.0F;
		_dragStart 		= false;
	}

	public bool stopParentInput(InputEventArgs.Type inputType, Vector2 screenInputPosition)
	{
		// Every other input type returns true, so it is not passed on to the parent.
		if (inputType == InputEventArgs.Type.LongPress3 || inputType == InputEventArgs.Type.MouseMiddleClick)
		{//skip long press 3 & middle mouse clic to allow rotate scene during pie menu is open
			return false;
		}
		else
		{
			return true;
		}
	}
	
	public Rect getDrawRect()
	{
		return _lastDrawRect;
	}
	
	public void onUpdateView(MyModel model, MyView view)
	{	
		if (_pieMenu == null)
		{
			return;
		}

		bool			closeMenu					= false;
		string			label;
		PieMenuItem		pieMenuItemSelected			= null;
		
		//	Begin Sections.
		GUI.Box(model.display.fullscreenRect, string.Empty);
		foreach (PieMenuItem item in _pieMenu.listItem)
		{
			if (item.useInternatinalisation())
			{
				label = Internationalisation.get(item.getName());
			}
			else
			{
				label = item.getName();
			}
			// The selected item is drawn in its larger rect with the SkinSectionButton style;
			// every other item uses itemRect and SkinButton.
			if(_pieMenu.selection != null && _pieMenu.selection == item)
			{
				if (GUI.Button(item.itemLargeRect, label, GUI.skin.GetStyle(SkinSectionButton)))
				{					
					pieMenuItemSelected = item;
				}
			}
			else
			{
				if (GUI.Button(item.itemRect, label, GUI.skin.GetStyle(SkinButton)))
				{
					pieMenuItemSelected = item;
				}
			}
		}
		
		//	rotation of the pie menu
		GUIUtility.RotateAroundPivot((Time.realtimeSinceStartup%_pieMenu.secondToRotate)*360/_pieMenu.secondToRotate, model.display.pieMenuCenter );
		//	End Sections.
		
		//	click for closing the pie menu
		if (GUI.Button(model.display.pieMenuRect, string.Empty, GUI.skin.GetStyle("pie-menu")))
		{
			// Reached only when the centre button was clicked, which is drawn rotated by (t mod
			// secondToRotate) * 360 / secondToRotate degrees about pieMenuCenter. With
			// secondToRotate 4 and t = 9 s the angle is 1 * 360 / 4 = 90 degrees, so the button
			// makes one turn every secondToRotate seconds. The opposite rotation applied next
			// restores the GUI matrix so later drawing is not rotated.
			closeMenu = true;
		}
		
		//	used for back to rotation 0
		GUIUtility.RotateAroundPivot(-(Time.realtimeSinceStartup%_pieMenu.secondToRotate)*360/_pieMenu.secondToRotate, model.display.pieMenuCenter );
		//	End Close button.
		
		
		//	Bufferize clic button.
		if (pieMenuItemSelected != null)
		{
			// An item click takes precedence over the close button; items are compared by index,
			// so clicking the selected item deselects it and clicking any other item selects that
			// one.
			if (_pieMenu.selection != null)
			{
				if (_pieMenu.selection.index != pieMenuItemSelected.index)
				{
					_pieMenu.selectItem(model, pieMenuItemSelected);
				}
				else
				{
					_pieMenu.deselectItem();
				}
			}
			else
			{
				_pieMenu.selectItem(model, pieMenuItemSelected);
			}
		}
		else if(closeMenu)
		{
			model.pieMenu.close();
		}

		// Checked after the click handling so a selection made in this pass draws its panel at
		// once.
		if (_pieMenu.selection != null)
		{
			//	Draw expander.
			_pieMenu.selection.onExpandGUI(model.display.pieMenuItemRect, model.display.pieMenuWidgetSize, model);
		}
	}

	public void onGoToFullscreen(MyModel model, MyModel.Display.FullscreenRequest request) {}
	public void onGoToUnfullscreen(MyModel model, MyModel.Display.FullscreenRequest request) {}
	public void onFullscreenRequestComplete(MyModel model, MyModel.Display.FullscreenRequest request) {}

	/// <summary>
	/// The menu draws first, so child components are drawn over it.
	/// </summary>
	public void updateView(MyModel model, MyView view)
	{
		onUpdateView (model, view);

		foreach (IViewComponent component in _components)
		{
			component.updateView(model, view);
		}
	}
	
	public void onUpdate(MyModel model)
	{
		
	}

	public void update(MyModel model)
	{
		onUpdate (model);

		foreach (IViewComponent component in _components)
		{
			component.update(model);
		}
	}

	public void add(IViewComponent component)
	{
		_components.Add (component);
	}
	
	public void remove(IViewComponent component)
	{
		_components.Remove(component);
	}

	public void removeAll()
	{
		_components.Clear ();
	}
}
