/*
 * Draws the logo button in display.logoRect and opens VendorUrl when it is clicked. The drawn rect
 * is kept so stopParentInput can claim input over the logo. It is emptied while a pie menu is
 * open, which hides the button and lets input through.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 *  The vendor's logo in the top right corner: a button that opens the vendor's site.
 */
public class VendorLinkView : IViewComponent
{
	private string VendorUrl = "http://www.vendor-site.example";

	private string SkinVendorLink = "vendor-link";

	private Rect _lastDrawRect;
	private List<IViewComponent> _components;

	public VendorLinkView(MyModel model)
	{
		_lastDrawRect = new Rect();
		_components = new List<IViewComponent>();
	}

	public bool stopParentInput(InputEventArgs.Type inputType, Vector2 screenInputPosition)
	{
		// The position is tested exactly as passed in, against a rect kept in GUI coordinates.
		return _lastDrawRect.Contains(screenInputPosition);
	}

	public void onUpdateView(MyModel model, MyView view)
	{
		if (model.pieMenu.oneIsOpen)
		{
			_lastDrawRect = new Rect();
			return;
		}

		_lastDrawRect = model.display.logoRect;

		// GUI.Button returns true only for the GUI event in which the click completes, so the site
		// opens once per click.
		if (GUI.Button(_lastDrawRect, string.Empty, GUI.skin.GetStyle(SkinVendorLink)))
		{
			Application.OpenURL(VendorUrl);
		}
	}

	public void onGoToFullscreen(MyModel model, MyModel.Display.FullscreenRequest request) {}
	public void onGoToUnfullscreen(MyModel model, MyModel.Display.FullscreenRequest request) {}
	public void onFullscreenRequestComplete(MyModel model, MyModel.Display.FullscreenRequest request) {}

	/// <summary>
	/// Draws its own button before any children.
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
