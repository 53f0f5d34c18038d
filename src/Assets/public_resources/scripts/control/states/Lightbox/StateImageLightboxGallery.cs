/*
 * Runs the image lightbox gallery screen as one state of a state machine: enter wires
 * FingerGestures callbacks and view events according to the document type, and exit undoes those
 * subscriptions and removes the panels. When a frame loads, its image contents are added to
 * model.imageData in index order for the current language and then loaded. Clicks on the page
 * panel bring images to the front, close them or select them, while clicks on the text panel turn
 * "#page#" and "#img#" links into frame jumps or extra images. Zoom gestures resize the display
 * rect of the image under the pointer within the screen's bounds and rebuild its close button
 * rect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StateImageLightboxGallery : IState
{
	bool _singleImage;
	ImageCoverFlow _coverFlow;
	/// <summary>
	/// Last lightbox selection seen by onUpdate, compared by reference so the fullscreen toggle is
	/// raised once per new selection rather than every update.
	/// </summary>
	MyModel.ImageData.Image _lightboxSelection;
	
	public StateImageLightboxGallery (MyModel model, MyView view)
	{
		
	}
	
	/// <summary>
	/// These are only connected to the view in the ZallanexTemplate01 case of enter, so every raise
	/// below checks for null first; for other types the raise is skipped.
	/// </summary>
	public event EventHandler<LogicEventArgs> RaiseLogicEvent;
	public event EventHandler<InputEventArgs> RaiseInputEvent;

	/// <summary>
	/// Does nothing when there is no current frame. Images are appended without clearing first, so
	/// callers that reload must empty imageData beforehand, as reloadScene does.
	/// </summary>
	void initScene (MyModel model)
	{
		M3DP.Frame frame = model.m3dp.getCurrentFrame ();
		if (frame == null)
			return;

		List<M3DP.Frame.Content> contentImg = frame.getContentListOrderByIndex (M3DP.Frame.Content.Type.Image, model.param.lang);

		foreach (M3DP.Frame.Content content in contentImg)
			model.imageData.addImage(content.resource);
	}
	
	void reloadScene (MyModel model)
	{
		// Emptying first keeps images from the previous language from staying in the list next to
		// the new ones.
		model.imageData.empty ();
		initScene (model);
	}
	
	public void enter (MyModel model, MyView view)
	{
		// Marks the image data as in use for the whole time this state is active; exit resets it
		// to false.
		model.imageData.usedByView = true;

		// Only these two document types get panels and handlers; any other type enters with
		// nothing wired, and exit then has nothing to undo.
		switch (model.m3dp.m3dp.type)
		{
		case M3DP.Type.MarketUtil:

			view.add (view.dynamicPannel);
			view.add (view.marketDataView);
			
			FingerGestures.OnFingerTap += view.dynamicPannel.onFingerTapDetected;
			FingerGestures.OnDragMove += view.dynamicPannel.onDragMoveDetected;
		
			FingerGestures.OnFingerStationaryBegin += view.marketDataView.onStationnaryBeginDetected;
			FingerGestures.OnFingerStationary += view.marketDataView.onStationnaryDetected;
			FingerGestures.OnFingerStationaryEnd += view.marketDataView.onStationnaryEndDetected;
		
			FingerGestures.OnPinchMove += view.marketDataView.onPinchMoveDetected;
		
			FingerGestures.OnTwoFingerDragMove += view.dynamicPannel.onDrag2MoveDetected;
		
			FingerGestures.OnDragBegin += view.marketDataView.onDragBeginDetected;
			FingerGestures.OnDragMove += view.marketDataView.onDragMoveDetected;
			FingerGestures.OnDragEnd += view.marketDataView.onDragEndDetected;
		
			// install input observers
			FingerGestures.OnFingerLongPress += view.dynamicPannel.onFingerLongPressDetected;
			
			// Forwards the panels' own input and logic events to the view's central handlers.
			view.dynamicPannel.RaiseInputEvent += view.OnHandleInputEvent;
			
			view.marketDataView.RaiseInputEvent += view.OnHandleInputEvent;
			view.marketDataView.RaiseLogicEvent += view.OnHandleLogicEvent;
			break;
		
		// Beyond the MarketUtil setup, this type nests the indexer and gallery views inside
		// marketDataView and adds tap, double tap and drag handlers for them.
		case M3DP.Type.ZallanexTemplate01:

			view.add (view.dynamicPannel);
			view.add (view.marketDataView);
			view.marketDataView.add (view.imageLightboxIndexerView);
			view.marketDataView.add (view.imageLightboxGalleryView);
			
			// Install Finger Gestures event handlers
			FingerGestures.OnFingerTap += view.dynamicPannel.onFingerTapDetected;
			FingerGestures.OnDragBegin += view.dynamicPannel.onDragBeginDetected;
			FingerGestures.OnDragMove += view.dynamicPannel.onDragMoveDetected;
			FingerGestures.OnDragEnd += view.dynamicPannel.onDragEndDetected;
			FingerGestures.OnPinchMove += view.dynamicPannel.onPinchMoveDetected;

			FingerGestures.OnFingerTap += view.marketDataView.onFingerTapDetected;
			FingerGestures.OnFingerDoubleTap += view.marketDataView.onFingerDoubleTapDetected;
			
			FingerGestures.OnFingerStationaryBegin += view.marketDataView.onStationnaryBeginDetected;
			FingerGestures.OnFingerStationary += view.marketDataView.onStationnaryDetected;
			FingerGestures.OnFingerStationaryEnd += view.marketDataView.onStationnaryEndDetected;
			
			FingerGestures.OnPinchMove += view.marketDataView.onPinchMoveDetected;

			FingerGestures.OnTwoFingerDragMove += view.dynamicPannel.onDrag2MoveDetected;
			
			FingerGestures.OnDragBegin += view.marketDataView.onDragBeginDetected;
			FingerGestures.OnDragMove += view.marketDataView.onDragMoveDetected;
			FingerGestures.OnDragEnd += view.marketDataView.onDragEndDetected;

			//foreign, its own
			FingerGestures.OnDragBegin += view.imageLightboxIndexerView.onDragBeginDetected;
			FingerGestures.OnDragMove += view.imageLightboxIndexerView.onDragMoveDetected;
			FingerGestures.OnDragEnd += view.imageLightboxIndexerView.onDragEndDetected;
			
			// The field is cast because these handlers live on ImageLightboxGalleryView; if the
			// object were another type the cast would throw InvalidCastException.
			FingerGestures.OnDragMove += ((ImageLightboxGalleryView)view.imageLightboxGalleryView).onDragMoveDetected;
			
			// install input observers
			FingerGestures.OnFingerLongPress += view.dynamicPannel.onFingerLongPressDetected;

			FingerGestures.OnPinchMove += ((ImageLightboxGalleryView)view.imageLightboxGalleryView).onPinchMoveDetected;
			
			// listen to my own event
			RaiseLogicEvent += view.OnHandleLogicEvent;
			RaiseInputEvent += view.OnHandleInputEvent;

			view.dynamicPannel.RaiseInputEvent += view.OnHandleInputEvent;
			view.marketDataView.RaiseInputEvent += view.OnHandleInputEvent;
			view.marketDataView.RaiseLogicEvent += view.OnHandleLogicEvent;
			((ImageLightboxGalleryView)view.imageLightboxGalleryView).RaiseInputEvent += view.OnHandleInputEvent;
			view.imageLightboxIndexerView.RaiseLogicEvent += view.OnHandleLogicEvent;
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// The order matters: images are collected first, then the frame text is rendered, then all
	/// collected images are loaded.
	/// </summary>
	public void onFrameLoaded (MyModel model, MyView view)
	{
		initScene (model);
		model.scene.renderFrameText(model, view);
		
		//required for dynamic levels
		model.imageData.loadAll();
	}
	
	public void onFrameChange (MyModel model, MyView view)
	{

	}
	
	/// <summary>
	/// Each -= below must match a += in enter for the same type; a missed one leaves a view handler
	/// firing after this state has been left.
	/// </summary>
	public void exit (MyModel model, MyView view)
	{
		model.imageData.empty ();
		model.imageData.usedByView = false;

		model.scene.destroyFrameText (model);
		
		switch (model.m3dp.m3dp.type)
		{
		case M3DP.Type.MarketUtil:
			FingerGestures.OnFingerTap -= view.dynamicPannel.onFingerTapDetected;
			FingerGestures.OnDragMove -= view.dynamicPannel.onDragMoveDetected;
			
			FingerGestures.OnFingerStationaryBegin -= view.marketDataView.onStationnaryBeginDetected;
			FingerGestures.OnFingerStationary -= view.marketDataView.onStationnaryDetected;
			FingerGestures.OnFingerStationaryEnd -= view.marketDataView.onStationnaryEndDetected;
			
			FingerGestures.OnTwoFingerDragMove -= view.dynamicPannel.onDrag2MoveDetected;
			
			FingerGestures.OnPinchMove -= view.marketDataView.onPinchMoveDetected;
			
			FingerGestures.OnDragBegin -= view.marketDataView.onDragBeginDetected;
			FingerGestures.OnDragMove -= view.marketDataView.onDragMoveDetected;
			FingerGestures.OnDragEnd -= view.marketDataView.onDragEndDetected;
			
			FingerGestures.OnFingerLongPress -= view.dynamicPannel.onFingerLongPressDetected;
			
			view.marketDataView.RaiseInputEvent -= view.OnHandleInputEvent;
			view.marketDataView.RaiseLogicEvent -= view.OnHandleLogicEvent;
			view.dynamicPannel.RaiseInputEvent -= view.OnHandleInputEvent;
			
			view.remove (view.dynamicPannel);
			view.remove (view.marketDataView);
			
			break;
		
		case M3DP.Type.ZallanexTemplate01:
			//REMARK, The gestures are picked in order of install, if two
			//gestures respond to the same finger(s), the gesture that was
			//installed last will get the event, and all subsequent ones
			//will be cancelled.
			// Uninstall gesture observers
			FingerGestures.OnFingerTap -= view.dynamicPannel.onFingerTapDetected;
			FingerGestures.OnDragBegin -= view.dynamicPannel.onDragBeginDetected;
			FingerGestures.OnDragMove -= view.dynamicPannel.onDragMoveDetected;
			FingerGestures.OnDragEnd -= view.dynamicPannel.onDragEndDetected;
			FingerGestures.OnPinchMove -= view.dynamicPannel.onPinchMoveDetected;

			FingerGestures.OnFingerTap -= view.marketDataView.onFingerTapDetected;
			FingerGestures.OnFingerDoubleTap -= view.marketDataView.onFingerDoubleTapDetected;
			
			FingerGestures.OnFingerStationaryBegin -= view.marketDataView.onStationnaryBeginDetected;
			FingerGestures.OnFingerStationary -= view.marketDataView.onStationnaryDetected;
			FingerGestures.OnFingerStationaryEnd -= view.marketDataView.onStationnaryEndDetected;

			FingerGestures.OnTwoFingerDragMove -= view.dynamicPannel.onDrag2MoveDetected;

			FingerGestures.OnPinchMove -= view.marketDataView.onPinchMoveDetected;
		
			FingerGestures.OnDragBegin -= view.marketDataView.onDragBeginDetected;
			FingerGestures.OnDragMove -= view.marketDataView.onDragMoveDetected;
			FingerGestures.OnDragEnd -= view.marketDataView.onDragEndDetected;

			//foreign, its own
			FingerGestures.OnDragBegin -= view.imageLightboxIndexerView.onDragBeginDetected;
			FingerGestures.OnDragMove -= view.imageLightboxIndexerView.onDragMoveDetected;
			FingerGestures.OnDragEnd -= view.imageLightboxIndexerView.onDragEndDetected;

			FingerGestures.OnDragMove -= ((ImageLightboxGalleryView)view.imageLightboxGalleryView).onDragMoveDetected;
			
			FingerGestures.OnFingerLongPress -= view.dynamicPannel.onFingerLongPressDetected;
			
			FingerGestures.OnPinchMove -= ((ImageLightboxGalleryView)view.imageLightboxGalleryView).onPinchMoveDetected;
			
			// listen to my own event
			RaiseLogicEvent -= view.OnHandleLogicEvent;
			RaiseInputEvent -= view.OnHandleInputEvent;
			
			view.marketDataView.RaiseInputEvent -= view.OnHandleInputEvent;
			view.marketDataView.RaiseLogicEvent -= view.OnHandleLogicEvent;
			view.dynamicPannel.RaiseInputEvent -= view.OnHandleInputEvent;
			((ImageLightboxGalleryView)view.imageLightboxGalleryView).RaiseInputEvent -= view.OnHandleInputEvent;
			view.imageLightboxIndexerView.RaiseLogicEvent -= view.OnHandleLogicEvent;
			
			// The outer views are detached before the indexer and gallery views are removed from
			// marketDataView.
			view.remove (view.marketDataView);
			view.remove (view.dynamicPannel);
			view.marketDataView.remove (view.imageLightboxIndexerView);
			view.marketDataView.remove (view.imageLightboxGalleryView);
			break;
		default:
			break;
		}
	}
	
	public void onUpdateView (MyModel model, MyView view)
	{
	}
	
	public void onLanguageChange (MyModel model, MyView view)
	{
		// Used on language change because image contents are chosen per language in initScene.
		reloadScene (model);
	}

	/// <summary>
	/// Waits until scene loading is done, then acts only when the model's lightbox selection object
	/// differs from the cached one.
	/// </summary>
	public void onUpdate (MyModel model, MyView view)
	{
		if (!model.scene.loadingDone)
			return;
		if (model.imageData.lightboxSelection == _lightboxSelection)
			return;
		// The cache is updated before raising, so a selection is handled once; a selection cleared
		// to null updates the cache but raises nothing.
		_lightboxSelection = model.imageData.lightboxSelection;

		// a figure newly picked from a reader list: show it in the lightbox, as a click on the page does
		if (_lightboxSelection != null && RaiseInputEvent != null
			&& view.imageLightboxIndexerView.display != ImageGalleryIndexerView.Display.None)
			RaiseInputEvent (this, new InputEventArgs(InputEventArgs.Type.ToggleFullscreen) { senderComponent = view.imageLightboxGalleryView });
	}

	/// <summary>
	/// Cuts a window of up to 20 characters starting 10 before idx, clamped to 0 and to the text
	/// end. For a 25-character text and idx 3 the window is characters 0 to 19; for idx 20 it is
	/// characters 10 to 24, since only 15 remain.
	/// </summary>
	public void parseText (MyModel model, MyView view, int idx, CCText text)
	{
		//check 10 chars before
		int from = idx;
		from -= 10;
		if (from < 0)
			from = 0;
		
		int length;
		string ctext = text.Text;
		if (ctext.Length - from < 20)
			length = ctext.Length - from;
		else
			length = 20;
		
		ctext = ctext.Substring(from, length);
		
		// The string overload only reacts if the window begins exactly with a link marker, so the
		// marker must start at the clamped offset.
		parseText (model, view, ctext);
	}

	/// <summary>
	/// "#page#" is 6 characters and "#img#" is 5, which is why those lengths are cut off; any other
	/// text is ignored.
	/// </summary>
	public void parseText(MyModel model, MyView view, string text)
	{
		string uri = text;
		
		if (uri.StartsWith ("#page#"))
		{
			tryLoadFrame (model, view, uri.Substring (6));
		}
		else if (uri.StartsWith ("#img#"))
		{
			tryOpenImage (model, view, uri.Substring (5));
		}
	}

	/// <summary>
	/// Empty or non-numeric page text is ignored. The page number is mapped to an index into the
	/// section items of the current frame's parent cover.
	/// </summary>
	void tryLoadFrame (MyModel model, MyView view, string page)
	{
		if (page.Length > 0)
		{
			int pageId;
			if (Int32.TryParse (page, out pageId))
			{
				M3DP.Frame currentFrame = model.m3dp.getCurrentFrame ();
				M3DP.Frame cover = model.m3dp.m3dp.getParentCover (currentFrame);
				List< M3DP.Frame > sections = model.m3dp.m3dp.getSectionItems (cover);

				// For example, cover.pageId 10 and pageId 12 give idx 3, so the nav index becomes
				// 2 and goNextFrame is sent with the id of sections[3]; idx 0 or anything at or
				// past the section count does nothing.
				int idx = pageId + 1 - cover.pageId;
				if (idx > 0 && idx < sections.Count) {
					view.marketDataView.updateNavIndex (idx -1, false);
					if (RaiseLogicEvent != null)
						RaiseLogicEvent (this, new LogicEventArgs (LogicEventArgs.Type.goNextFrame) { frameId = sections[idx].id});
				}
			}
		}
	}
	
	/// <summary>
	/// Searches the contents of every frame, not only the current one, and of every content type,
	/// for designations matching the requested one.
	/// </summary>
	void tryOpenImage (MyModel model, MyView view, string designation)
	{
		if (designation.Length == 0)
			return;
		
		foreach (M3DP.Frame f in model.m3dp.m3dp.frames)
		{
			// "Fig1(a)" matches a content named exactly "Fig1(a)" or a plain "Fig1" without
			// parentheses; "Fig1" matches "Fig1" and every "Fig1(...)" variant. CompareTo uses a
			// culture-sensitive string comparison.
			List< M3DP.Frame.Content > content = f.contents.FindAll (delegate(M3DP.Frame.Content c) {
				string referredDesignation = designation.Split ('(')[0];
				if (designation.Contains("(") && !c.designation.Contains("(") && c.designation.CompareTo(referredDesignation) == 0)
					return true;
				else
				{
					string designationRaw = c.designation.Split ('(')[0];
					return (c.designation.CompareTo(designation)) == 0 || (designationRaw.CompareTo (designation) == 0 && !designation.Contains("("));
				}
			});
			//get all images of this frame
			
			foreach (M3DP.Frame.Content c in content)
			{
				// A non-null result triggers a recalculation and a load of all images, once per
				// matched content.
				if (model.imageData.addImageOrReplaceFirst(c.resource) != null) {
					//trigger a recalculation
					model.imageData.changed = true;
					model.imageData.loadAll();
				}
			}
		}
	}

	/// <summary>
	/// The first branch handles clicks while the lightbox is closed; the second is an else of the
	/// same isOpen check, so it only runs while the lightbox is open. The regions only group code
	/// for folding.
	/// </summary>
	public void onInputMouseLeftClick (InputEventArgs args, MyModel model, MyView view)
	{
		#region MarketUtil
		if (!model.lightbox.isOpen)
		{
			if (args.senderComponent == view.dynamicPannel)
			{
				MyModel.ImageData.Image img = model.imageData.screenPointToImage (args.oPoint);
				// Acts only when no lightbox selection is active, an image was hit and its texture
				// is loaded; otherwise the plain selection is cleared.
				if (model.imageData.lightboxSelection == null
					&& img != null
					&& img.texture)
				{
					// A hit on this rect of the front image closes it instead of selecting it.
					Rect closeRect = model.imageData.closeRects[img];
					//1. cases : only one image or none
					if (model.imageData.listImgs.Count == 1)
					{
						model.imageData.setFrontImage(img);
						model.imageData.selection = img;
					}
					//2. if front image: try to close or illuminate otheralse
					else if (img == model.imageData.frontImage)
					{
						//close image
						if (closeRect.Contains(args.oPoint))
						{
							model.imageData.destroyImage (img);
						}
						else
						{
							//show image in lightbox
							model.imageData.selection = img;
						}
					}
					//3. backside image, just set it forefront
					else
					{
						model.imageData.setFrontImage(img);
					}
				}
				else
				{
					model.imageData.selection = null;
				}
			}
			else if (args.senderComponent == view.marketDataView)
			{
				TextDisplayer td = model.scene.textDisplayer.GetComponent<TextDisplayer>();
				if (td)
				{
					HtmlBehaviour htmlBehaviour;
					if ((htmlBehaviour = td._textRenderer.GetComponent<HtmlBehaviour>()))
					{
						//check if there is a link in the pressed text location
						string link = htmlBehaviour.compiler.GetLink((int)args.oPoint.x - (htmlBehaviour.x + htmlBehaviour.borderX), (int)args.oPoint.y - (htmlBehaviour.y + htmlBehaviour.borderY));
						if (link != null)
						{
							parseText (model, view, link);
						}
					}
				}
			}
		}
		#endregion

		#region ZallanexTemplate01
		//in fullscreen you can select nothing, so the tap-selected image (click on black screen) will be put
		//in fullscreen mode, in this case you should also be able to back to gallery
		//again, means, in fullscreen mode you can only toggle back to gallery
		else if ((model.display.isComponentFullscreen(view.imageLightboxGalleryView)
			|| model.imageData.lightboxSelection != null))
		{
			if (RaiseInputEvent != null)
				RaiseInputEvent (this, new InputEventArgs(InputEventArgs.Type.ToggleFullscreen) { senderComponent = view.imageLightboxGalleryView });
		}
		#endregion
	}
	
	public void onInputMouseLeft2Click (InputEventArgs args, MyModel model, MyView view)
	{
	}
	
	public void onInputMouseRightClick (InputEventArgs args, MyModel model, MyView view)
	{
	}

	public void onInputMouseLeftStationnary (InputEventArgs args, MyModel model, MyView view)
	{
		
	}
	
	#region drag
	/// <summary>
	/// Dragging only applies while the lightbox is closed; the hit image is brought to the front
	/// and kept as the drag target until onInputDragEnd clears it.
	/// </summary>
	public void onInputDragStart (InputEventArgs args, MyModel model, MyView view)
	{
		if (!model.lightbox.isOpen)
		{
			MyModel.ImageData.Image img = model.imageData.screenPointToImage (args.oPoint);
			
			if (img != null)
			{
				if (img != model.imageData.frontImage)
					model.imageData.setFrontImage(img);
				model.imageData.drag = img;
			}
		}
	}
	
	public void onInputDragMove (InputEventArgs args, MyModel model, MyView view)
	{
	}

	public void onInputDragRightMove(InputEventArgs args, MyModel model, MyView view)
	{
	}

	
	public void onInputDragEnd (InputEventArgs args, MyModel model, MyView view)
	{
		model.imageData.drag = null;
	}
	#endregion
	
	public void onInputDrag2Move (InputEventArgs args, MyModel model, MyView view)
	{
	}
	
	public void onInputRotation (InputEventArgs args, MyModel model, MyView view)
	{
		
	}
	
	public void onInputLongPress (InputEventArgs args, MyModel model, MyView view)
	{
	}
	
	public void onInputLongPress3 (InputEventArgs args, MyModel model, MyView view)
	{
	}

	#region zoom
	/// <summary>
	/// Unlike drag, zoom does not check whether the lightbox is open. The growth per step equals
	/// the gesture delta: with width 400 and fDelta 40, scale is 0.1, width grows by 40, and a
	/// height of 300 grows by 30.
	/// </summary>
	public void onInputZoomIn(InputEventArgs args, MyModel model, MyView view)
	{
		MyModel.ImageData.Image img = model.imageData.screenPointToImage (args.oPoint);
		if (img != null)
		{
			if (img != model.imageData.frontImage)
	    		model.imageData.setFrontImage(img);

			Rect r = model.imageData.displayRects[img];
			float scale = args.fDelta / r.width;
			
			//wider change
			float change = r.width * scale;
			// The bounds checks use the horizontal change for the vertical limits too; if any
			// limit would be crossed, the whole step is dropped instead of being clamped.
			if (r.x - change/2 + (r.width + change) >= model.display.dynExtendButtonFullscreenRect.x)
				return;
			if (r.x + r.width + change >= model.display.dynExtendButtonRect.x)
				return;
			if (r.x - change/2 <= 0)
				return;
			
			//higher change
			if (r.y - change/2 <= model.display.dataTopRect.height)
				return;
			if (r.y + r.height + change/2 >= model.display.dataBottomRect.y)
				return;

			// The rect grows around its centre by moving the origin back half the change.
			r.x -= change/2;
			r.width += change;
			change = r.height * scale;
			r.y -= change/2;
			r.height += change;
			// Rect is a struct, so the changed copy must be written back into the dictionary to
			// take effect.
			model.imageData.displayRects[img] = r;
			
			//close
			Rect cr = model.imageData.closeRects[img];
			// The close button is a square whose side is 7% of the image width, inset from the
			// top-right corner by one side; a width of 440 gives a side of 30.8.
			change = r.width * 0.07f;
			cr = new Rect (r.x + r.width - change, r.y + change, change, change);
			model.imageData.closeRects[img] = cr;
		}
	}

	/// <summary>
	/// Shrinks the image under the pointer around its centre and rebuilds its close rect in the
	/// same way zoom in does.
	/// </summary>
	public void onInputZoomOut(InputEventArgs args, MyModel model, MyView view)
	{
		MyModel.ImageData.Image img = model.imageData.screenPointToImage (args.oPoint);
		if (img != null)
		{
			if (img != model.imageData.frontImage)
	    		model.imageData.setFrontImage(img);

			Rect r = model.imageData.displayRects[img];
			Rect cr = model.imageData.closeRects[img];
			float scale;
			float change;

			// The 350 limit is checked before shrinking, so one step can still go below it: width
			// 360 with a delta of 40 ends at 320.
			if (r.width <= 350)
				return;

			// Abs makes the amount independent of the delta's sign; width 400 with fDelta -40
			// shrinks to 360 and moves x right by 20.
			scale = Mathf.Abs(args.fDelta / r.width);
			change = r.width * scale;
			
			r.x += change/2;
			cr.x += change/2;
			r.width -= change;
			change = r.height * scale;
			r.y += change/2;
			cr.y += change/2;
			r.height -= change;

			model.imageData.displayRects[img] = r;

			//close
			change = r.width * 0.07f;
			cr = new Rect (r.x + r.width - change, r.y + change, change, change);
			model.imageData.closeRects[img] = cr;
		}
	}
	#endregion
}
