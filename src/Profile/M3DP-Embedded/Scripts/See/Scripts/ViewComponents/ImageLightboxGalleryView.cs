/*
 * Draws the in-document image gallery with immediate-mode GUI and moves one selected image into
 * and out of a fullscreen lightbox. Each frame, update first rebuilds the per-image display and
 * close-button rects in the model's dictionaries when the display width drifts or the image list
 * changes, and turns a pending selection into a lightbox opening. updateView then draws either the
 * gallery column or the lightbox. Opening raises a ToggleFullscreen event, the display animates
 * lightboxRect through onGoToFullscreen and onGoToUnfullscreen, and onFullscreenRequestComplete
 * finishes the change. Drag and pinch callbacks edit the dragged image's rects or the lightbox
 * rect directly in the model.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using static M3DP;



public class ImageLightboxGalleryView : IViewComponent
{
	/// <summary>
	/// Kept from the constructor and used by the drag, pinch and lightbox drawing callbacks; the
	/// other methods use the model passed to them.
	/// </summary>
	private MyModel _model;

	/// <summary>
	/// dynTopRect width at the last layout; onUpdate lays every image out again once the current
	/// width differs from it by more than one unit.
	/// </summary>
	private float _widthDisplayReference;
	/// <summary>
	/// Copy of model.imageData.lightboxSelection taken in onUpdate; while it is non-null,
	/// stopParentInput blocks parent input and onUpdateView skips the gallery.
	/// </summary>
	private MyModel.ImageData.Image _lightboxImage;

	private Rect _lastDrawRect;

	private List<IViewComponent> _components;

	private string SkinShortcutCurrent = "market-shortcut-current";
	private string SkinShortcutOther = "market-shortcut-other";

	public ImageLightboxGalleryView(MyModel model)
	{
		_components = new List<IViewComponent>();

		_model = model;

		_lightboxImage = null;
		model.imageData.lightboxRect = new Rect();

		_widthDisplayReference = model.display.dynTopRect.width;

		// The close button is a square 7% of the fullscreen width, flush with the right edge and
		// 1.25 sides from the top; for a fullscreen width of 1000 at x 0 this gives (930, 87.5,
		// 70, 70).
		float side = model.display.fullscreenRect.width * 0.07f;
		model.imageData.lightboxCloseRect = new Rect(
			model.display.fullscreenRect.x + model.display.fullscreenRect.width - side,
			side * 1.25f, side, side);

		// Registers a toggle keyed by LightboxRectIdentifier from an empty rect to fullscreenRect;
		// openImageIntoLightbox later replaces both ends with the chosen image's rect and the full
		// screen.
		model.display.onToggleFullscreen (this, LightboxRectIdentifier,
			new Rect(), model.display.fullscreenRect, 0.3f);
	}

	/// <summary>
	/// Static, so one id is shared by all instances and is generated before any constructor reads
	/// it.
	/// </summary>
	public static int LightboxRectIdentifier = IdGenerator.gen ();

	public event EventHandler<InputEventArgs> RaiseInputEvent;
	
  
	public void onDragMoveDetected (Vector2 position, Vector2 delta)
	{
		MyModel.ImageData.Image dragImg;
		Rect rect, cRect;

		// A gallery drag takes priority over the lightbox. The y delta is subtracted because the
		// input y axis grows upward while GUI rects grow downward.
		if ((dragImg = _model.imageData.drag) != null) { // For the in-document gallery's image
			rect = _model.imageData.displayRects [dragImg];
			cRect = _model.imageData.closeRects [dragImg];

			rect.x += delta.x;
			cRect.x += delta.x;
			rect.y -= delta.y;
			cRect.y -= delta.y;

			// While the lightbox is closed, the image stays between the left edge and the extend
			// button, and between the top and bottom data bars, less its own size.
			if (!_model.lightbox.isOpen) {
				MyModel.ImageData.clampImagePosition (0.0f, 
					_model.display.dynExtendButtonRect.x - rect.width, 
					_model.display.dataTopRect.height, 
					_model.display.dataBottomRect.y - rect.height,
					ref rect, ref cRect);
			}

			// Rect is a struct, so the moved copies must be written back into the dictionaries.
			_model.imageData.displayRects[dragImg] = rect;
			_model.imageData.closeRects[dragImg] = cRect;

		} else if ((dragImg = _model.imageData.lightboxSelection) != null) { // For the lightbox' gallery's image
			rect = _model.imageData.lightboxRect;
			cRect = _model.imageData.lightboxCloseRect;
			
			rect.x += delta.x;
			cRect.x += delta.x;
			rect.y -= delta.y;
			cRect.y -= delta.y;
			
			_model.imageData.lightboxRect = new Rect(rect.x, rect.y, rect.width, rect.height);
			_model.imageData.lightboxCloseRect = new Rect(cRect.x, cRect.y, cRect.width, cRect.height);
		}
	}

	/// <summary>
	/// Zooms the lightbox around its centre: width grows by delta and height by the same
	/// proportion. For a 400x300 rect and delta 20: xDelta 10, yDelta 7.5, x and y move back by 10
	/// and 7.5, and the size becomes 420x315. Shrinking stops once the width is under 350; growing
	/// has no limit.
	/// </summary>
	public void onPinchMoveDetected (Vector2 fingerPos1, Vector2 fingerPos2, float delta)
	{		
		Rect rect = _model.imageData.lightboxRect;
		Rect cRect = _model.imageData.lightboxCloseRect;
		
		if(delta < 0.0f && rect.width < 350.0f) {
			return;
		}
		
		float xDelta = delta * 0.5f;
		float yDelta = xDelta * (rect.height / rect.width);
		
		rect.x -= xDelta;
		cRect.x += xDelta;
		rect.y -= yDelta;
		cRect.y -= yDelta;
		
		rect.width += 2.0f * xDelta;
		rect.height += 2.0f * yDelta;
		
		// The close button is placed from the resized rect: 7% of its width, at the top-right
		// corner, 1.3 sides below the top.
		float side = rect.width * 0.07f;
		
		_model.imageData.lightboxRect = new Rect(rect.x, rect.y, rect.width, rect.height);
		_model.imageData.lightboxCloseRect = new Rect(
			rect.x + rect.width - side, rect.y + (side * 1.3f),
			side, side);
	}

	public bool stopParentInput (InputEventArgs.Type inputType, Vector2 screenInputPosition)
	{
		// While a lightbox image is set, every input type except the double click is kept from the
		// parent.
		return (inputType != InputEventArgs.Type.MouseLeft2Click && _lightboxImage != null);
	}

	public Rect getDrawRect ()
	{
		return _lastDrawRect;
	}
	

	private void scaleLightbox(MyModel model, float factor)
	{
	
	}
	
	
	/// <summary>
	/// Places an image below the entries already in displayRects, so insertion order sets vertical
	/// order. Each existing entry adds dynConstRect.height divided by the image count when there
	/// are at most two images, and height*50/768 otherwise; a 768-high area with three images steps
	/// by 50. Dictionary.Add throws on a duplicate key, so callers clear the dictionaries or check
	/// ContainsKey first.
	/// </summary>
	private void computeImageDisplayRect(MyModel model, MyModel.ImageData.Image img, bool addToList)
	{
		Rect rect;
		
		float height = model.display.dynTopRect.y; // starting height, extended area coordinates
		float relation;
		
		foreach(KeyValuePair<MyModel.ImageData.Image, Rect> kvpair in model.imageData.displayRects) {
		
			if (kvpair.Key.texture) {
			
				if (model.imageData.listImgs.Count <= 2) {
					height += (model.display.dynConstRect.height / model.imageData.listImgs.Count); 
				} else {
					height += (model.display.dynConstRect.height * 50.0f / 768.0f); 
				}					
				
			} else if (!kvpair.Key.texture && model.imageData.listImgs.Count <= 2) {
				height += (model.display.dynConstRect.height / model.imageData.listImgs.Count); 
			} else if (!kvpair.Key.texture) {
				height += (model.display.dynConstRect.height * 50.0f / 768.0f); 
			}								
		}
		
		rect = new Rect(0.0f, height, 0.0f, 0.0f);
		
		if (img.texture) {
			// A texture narrower than the area keeps its own width, otherwise it takes the area
			// width; both lose half the switcher width and keep the texture's aspect ratio.
			if(img.texture.width < model.display.dynConstRect.width) {
				rect.width = img.texture.width - (model.display.switcherSize.x / 2.0f);
			} else {
				rect.width = model.display.dynConstRect.width - (model.display.switcherSize.x / 2.0f);
			}
			
			relation = ((float)(img.texture.height) / (float)(img.texture.width));
			rect.height = rect.width * relation;
					
		} else if(addToList) {
			
			// With no texture yet, a full-width placeholder with a 0.66 aspect ratio reserves the
			// slot.
			rect.width = model.display.dynConstRect.width - (model.display.switcherSize.x / 2.0f);			
			relation = 0.66f;
			
			rect.height = rect.width * relation;
		}
		
		float side = rect.width * 0.07f;
		// The close button is 7% of the image width at its top-right corner, one side below the
		// image top.
		Rect cRect = new Rect(rect.x + rect.width - side, height + side, side, side);
		
		if (addToList) {
			model.imageData.displayRects.Add (img, rect);
			model.imageData.closeRects.Add (img, cRect);
		}
	}
	
	
	
	
	/// <summary>
	/// Does nothing unless a handler is subscribed. The lightbox starts at the image's gallery
	/// rect, and the transition runs from that rect to the full screen. selection must already be a
	/// key in displayRects.
	/// </summary>
	private void openImageIntoLightbox(MyModel model, MyModel.ImageData.Image selection)
	{
		var handler = RaiseInputEvent;
			
		if (handler != null) {		
			model.lightbox.isOpen = true;
						
			model.imageData.lightboxSelection = selection;
			model.imageData.lightboxRect = model.imageData.displayRects[selection];
			
			model.display.setOutRect(this, LightboxRectIdentifier, model.imageData.displayRects[selection]);
			model.display.setInRect(this, LightboxRectIdentifier, model.display.fullscreenRect);
			
			InputEventArgs args = new InputEventArgs(InputEventArgs.Type.ToggleFullscreen);
			args.senderComponent = this;
			
			handler(this, args);
		}
	}
	
	/// <summary>
	/// If the selection still exists in the image data, the transition is aimed back at the current
	/// lightbox rect and toggled. Otherwise the image is destroyed and the selection cleared with
	/// no animation. Either way the close button returns to its fullscreen position.
	/// </summary>
	private void closeLightbox(MyModel model)
	{
		var handler = RaiseInputEvent;
		
		if(model.imageData.findInstance(model.imageData.lightboxSelection) != null) {
		
			if (handler != null) {
				model.display.setInRect(this, LightboxRectIdentifier, model.imageData.lightboxRect);
					
				InputEventArgs args = new InputEventArgs(InputEventArgs.Type.ToggleFullscreen);
				args.senderComponent = this;
				
				handler(this, args);
			}
			
		} else {
			model.imageData.destroyImage(model.imageData.lightboxSelection);
			model.imageData.lightboxSelection = null;
		}
		
		float side = model.display.fullscreenRect.width * 0.07f;
		
		model.imageData.lightboxCloseRect = new Rect(
			model.display.fullscreenRect.x + model.display.fullscreenRect.width - side,
			side * 1.25f, side, side);
	}


	public void onUpdateLightboxView(MyModel model, MyView view)
	{
		MyModel.ImageData.Image lightboxSel = model.imageData.lightboxSelection;

		if (lightboxSel == null) {
			return;
		}

		// Empty box over the whole screen as a backdrop behind the image.
		GUI.Box (model.display.fullscreenRect, string.Empty);
		
		Rect lightboxRect = _model.imageData.lightboxRect;
		Texture tex;

		// addonTexture takes precedence over the image's own texture; Unity objects test false
		// when null or destroyed.
		if(lightboxSel.addonTexture) {
			tex = lightboxSel.addonTexture;
		} else {
			tex = lightboxSel.texture;
		}
		
		if (tex) {
			GUI.DrawTexture (lightboxRect, tex);
		}
	}

	
	public void onUpdateView(MyModel model, MyView view)
	{
		GUI.depth = 1;
		
		// Nothing is drawn until scene loading is done, or while the market data view is
		// fullscreen.
		if(!model.scene.loadingDone || model.display.isComponentFullscreen(view.marketDataView)) {
			return;
		}
		
		// Gallery mode: missing rects are computed lazily, each image draws its texture or the
		// shared loading texture, and an invisible button covers its close rect.
		if (_lightboxImage == null && !model.lightbox.isOpen) {
			// Display each image on a predefined specific area
			Rect closeRect, imgRect;			
			MyModel.ImageData.Image selection = null;
			
			foreach(MyModel.ImageData.Image img in model.imageData.listImgs) {
				if (!model.imageData.displayRects.ContainsKey(img)) {
					this.computeImageDisplayRect(model, img, true);	
				}
				
				imgRect = model.imageData.displayRects[img];
				closeRect = model.imageData.closeRects[img];
				
				if(img.texture) {
					GUI.DrawTexture(imgRect, img.texture);
				} else if (model.imageData.loadingTexture) {
					GUI.DrawTexture(imgRect, model.imageData.loadingTexture);
				}
				
				
				if (model.imageData.closeIconTexture && GUI.Button(closeRect, 
					string.Empty, GUI.skin.GetStyle("empty-style"))) {		
					// If more than one close button is clicked, the last one wins; destruction
					// waits until after the loop because changing listImgs during foreach would
					// throw.
					selection = img;					
				}
				
			} // foreach()
			
			if(selection != null && !model.lightbox.isOpen) {
				model.imageData.destroyImage(selection);			
			}
		
		} else {

			// The lightbox is drawn only when it is open and the display reports this component as
			// fullscreen.
			if ((_lightboxImage != null || model.imageData.lightboxSelection != null) 
				&& model.lightbox.isOpen 
				&& model.display.isComponentFullscreen(view.imageLightboxGalleryView))
			{
				this.onUpdateLightboxView (model, view);
			}			
		}
	}

	
	
	
	// MODEL VIEW
	public void onUpdate(MyModel model)
	{
		// Copied here and again at the end, so a selection opened later in this same call is seen
		// by this frame's drawing.
		_lightboxImage = model.imageData.lightboxSelection;
		
		// First Update Depending from current Display
		if (Mathf.Abs(model.display.dynTopRect.width - _widthDisplayReference) > 1.0f) {
			model.imageData.displayRects.Clear();
			model.imageData.closeRects.Clear();
			
			model.imageData.listImgs.ForEach(img => {
				this.computeImageDisplayRect(model, img, true);
			});
			
			// A lightbox image that is not in the gallery list gets a full-screen entry, so the
			// fullscreen callbacks can still find it in displayRects.
			if (model.imageData.lightboxSelection != null
				&& !model.imageData.displayRects.ContainsKey(model.imageData.lightboxSelection)) {
				model.imageData.lightboxRect = new Rect(0.0f, 0.0f, 
					model.display.fullscreenRect.width, model.display.fullscreenRect.height);
					
				model.imageData.displayRects.Add(model.imageData.lightboxSelection, model.imageData.lightboxRect);
			}
			
			_widthDisplayReference = model.display.dynTopRect.width;
		} 
		
		// Now update readed requests
		if (model.imageData.selection != null && model.imageData.lightboxSelection == null) {
			this.openImageIntoLightbox(model, model.imageData.selection);
			model.imageData.selection = null;		
		} 
				
		// When the image set has changed, every rect is rebuilt in list order and the flag is
		// cleared.
		if (model.imageData.changed) {
			
			model.imageData.displayRects.Clear();
			model.imageData.closeRects.Clear();
			
			if (model.imageData.listImgs.Count > 0) {
				// Compute Rect for each image.				
				foreach(MyModel.ImageData.Image img in model.imageData.listImgs) {
					this.computeImageDisplayRect(model, img, true);				
				}
			}

			if (model.imageData.lightboxSelection != null 
				&& !model.imageData.displayRects.ContainsKey(model.imageData.lightboxSelection)) {
				
				model.imageData.lightboxRect = new Rect(0.0f, 0.0f, 
					model.display.fullscreenRect.width, model.display.fullscreenRect.height);
				model.imageData.displayRects.Add(model.imageData.lightboxSelection, model.imageData.lightboxRect);
			}
	
			model.imageData.changed = false;
		}		
		
		_lightboxImage = model.imageData.lightboxSelection;
	}
	
	
	#region MY MODEL EVENT LISTENER


	/// <summary>
	/// Called on each animation step: copies the interpolated rect and moves the close rect of the
	/// lightbox image, or of the dragged image when there is none; that image must be a key in
	/// displayRects.
	/// </summary>
	public void onGoToFullscreen (MyModel model, MyModel.Display.FullscreenRequest request)
	{
		model.imageData.lightboxRect = request.current;
		float side;
		Rect imgRect;

		MyModel.ImageData.Image src 
			= (model.imageData.lightboxSelection != null) ? 
			model.imageData.lightboxSelection : model.imageData.drag;

		imgRect = model.imageData.displayRects [src];

		side = model.imageData.lightboxRect.width * 0.07f;
		
		model.imageData.closeRects[src] = new Rect(
			model.imageData.lightboxRect.x + model.imageData.lightboxRect.width - side, 
				model.imageData.lightboxRect.y + (side * 1.25f),
				side, side);
	}

	public void onGoToUnfullscreen (MyModel model, MyModel.Display.FullscreenRequest request)
	{
		model.imageData.lightboxRect = request.current;
		float side;
		Rect imgRect;
		
		MyModel.ImageData.Image src
			= (model.imageData.lightboxSelection != null) ? 
				model.imageData.lightboxSelection : model.imageData.drag;

		imgRect = model.imageData.displayRects [src];
		
		side = model.imageData.lightboxRect.width * 0.07f;
		
		model.imageData.closeRects[src] = new Rect(
			model.imageData.lightboxRect.x + model.imageData.lightboxRect.width - side, 
				model.imageData.lightboxRect.y + (side * 1.25f),
				side, side);

	}

	/// <summary>
	/// The final step places the lightbox close button from the final rect. After a closing
	/// transition the image is destroyed if its asset is gone, the selection is cleared, and the
	/// lightbox counts as closed only when the indexer view is hidden.
	/// </summary>
	public void onFullscreenRequestComplete (MyModel model, MyModel.Display.FullscreenRequest request)
	{
		model.imageData.lightboxRect = request.current;
		
		float side = model.imageData.lightboxRect.width * 0.07f;
		
		model.imageData.lightboxCloseRect = new Rect(
			model.imageData.lightboxRect.x + model.imageData.lightboxRect.width - side,
			model.imageData.lightboxRect.y + (side * 1.25f),
			side, side);


		if (request.mode == MyModel.Display.FullscreenRequest.Mode.Out 
			&& model.imageData.lightboxSelection != null) {

			if(model.imageData.find(model.imageData.lightboxSelection.assetName) == null) {
				model.imageData.destroyImage(model.imageData.lightboxSelection);
			}

			model.imageData.lightboxSelection = null;

			if(model.controller.view.imageLightboxIndexerView.display == ImageGalleryIndexerView.Display.None) {
				model.lightbox.isOpen = false;
			}
		}
	}
	
	#endregion MY MODEL EVENT LISTENER
	
	#region COMPOSITE PATTERN
	
	/// <summary>
	/// This component draws before its children, so the children are painted over it.
	/// </summary>
	public void updateView (MyModel model, MyView view)
	{
		this.onUpdateView (model, view);

		foreach (IViewComponent comp in _components) {
			comp.updateView(model, view);
		}
	}
	
	public void update (MyModel model)
	{
		this.onUpdate (model);
		
		foreach (IViewComponent comp in _components) {
			comp.update(model);
		}
	}	
	
	public void add (IViewComponent component)
	{
		_components.Add(component);
	}

	public void remove (IViewComponent component)
	{
		_components.Remove(component);
	}

	public void removeAll ()
	{
		_components.Clear();
	}
	
	#endregion COMPOSITE PATTERN
}
