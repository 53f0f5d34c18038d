/*
 * Shows a cover screen and, for the two handled content types, moves gesture and event wiring from
 * the market data separator to the cover view and back. enter attaches the cover, hooks its
 * handlers to the static FingerGestures events and to the view's handlers, detaches the separator
 * and gives the main camera the full screen; exit undoes these steps. On the first frame load it
 * offers to restore the previous session, and on Yes it rebuilds the frame history from settings
 * and raises goBackFrame. While a lightbox image is selected, onUpdate keeps the gallery
 * fullscreen until a left click closes it.
 */
using UnityEngine;

using System;


public class StateCover : IState
{
	/// <summary>
	/// Set on the first onFrameLoaded so the restore prompt appears once per instance; neither
	/// enter nor exit resets it, so re-entering this state does not ask again.
	/// </summary>
	private bool _started;

	/// <summary>
	/// Kept from the constructor because the alert callbacks take no arguments, so
	/// onLoadPreviousState has no other way to reach the model.
	/// </summary>
	private MyModel _model;


	public StateCover (MyModel model, MyView view)
	{
		_model = model;

		_started = false;
	}

	/// <summary>
	/// Raised only by onLoadPreviousState; enter subscribes view.OnHandleLogicEvent, so goBackFrame
	/// reaches the view only between enter and exit.
	/// </summary>
	public event EventHandler<LogicEventArgs> RaiseLogicEvent;
	public event EventHandler<InputEventArgs> RaiseInputEvent;

	public void enter (MyModel model, MyView view)
	{
		// Each case must be mirrored in exit: FingerGestures events are static multicast
		// delegates, so a handler left behind keeps firing after the state is left, and a repeated
		// subscription fires twice. Other types attach nothing here but still get the camera
		// change below.
		switch (model.m3dp.m3dp.type) {
		case M3DP.Type.MarketUtil:
			{
				((CoverView)view.coverView).loadBackground (model);

				((CoverView)view.coverView).RaiseLogicEvent += new EventHandler<LogicEventArgs> (view.OnHandleLogicEvent);
				RaiseLogicEvent += new EventHandler<LogicEventArgs> (view.OnHandleLogicEvent);

				FingerGestures.OnDragBegin += ((CoverView)view.coverView).onDragBeginDetected;
				FingerGestures.OnDragMove += ((CoverView)view.coverView).onDragMoveDetected;
				FingerGestures.OnDragEnd += ((CoverView)view.coverView).onDragEndDetected;

				view.add (view.coverView);

				// While the cover is shown, drags stop reaching the separator, and it leaves the
				// market data view; exit subscribes it again and puts it back.
				FingerGestures.OnDragBegin -= ((VerticalSeparatorView)view.separatorView).onDragBeginDetected;
				FingerGestures.OnDragMove -= ((VerticalSeparatorView)view.separatorView).onDragMoveDetected;
				FingerGestures.OnDragEnd -= ((VerticalSeparatorView)view.separatorView).onDragEndDetected;
				
				view.marketDataView.remove (view.separatorView);
				
				break;
			}


		case M3DP.Type.ZallanexTemplate01:
			{
				((CoverView)view.coverView).loadBackground (model);

				((CoverView)view.coverView).RaiseLogicEvent += new EventHandler<LogicEventArgs> (view.OnHandleLogicEvent);

				((CoverView)view.coverView).RaiseInputEvent += new EventHandler<InputEventArgs> (view.OnHandleInputEvent);
				RaiseLogicEvent += new EventHandler<LogicEventArgs> (view.OnHandleLogicEvent);
				RaiseInputEvent += new EventHandler<InputEventArgs> (view.OnHandleInputEvent);

				FingerGestures.OnFingerTap += ((CoverView)view.coverView).onFingerTapDetected;
				
				FingerGestures.OnDragBegin += ((CoverView)view.coverView).onDragBeginDetected;
				FingerGestures.OnDragMove += ((CoverView)view.coverView).onDragMoveDetected;
				FingerGestures.OnDragEnd += ((CoverView)view.coverView).onDragEndDetected;


				// image gallery
				FingerGestures.OnDragBegin += view.imageLightboxIndexerView.onDragBeginDetected;
				FingerGestures.OnDragMove += view.imageLightboxIndexerView.onDragMoveDetected;
				FingerGestures.OnDragEnd += view.imageLightboxIndexerView.onDragEndDetected;

				FingerGestures.OnDragMove += ((ImageLightboxGalleryView)view.imageLightboxGalleryView).onDragMoveDetected;
				FingerGestures.OnPinchMove += ((ImageLightboxGalleryView)view.imageLightboxGalleryView).onPinchMoveDetected;


				((ImageLightboxGalleryView)view.imageLightboxGalleryView).RaiseInputEvent += new EventHandler<InputEventArgs> (view.OnHandleInputEvent);

				view.imageLightboxIndexerView.RaiseLogicEvent += new EventHandler<LogicEventArgs> (view.OnHandleLogicEvent);

				view.add (view.coverView);

				// The indexer and gallery are nested in the cover after the cover joins the view;
				// exit takes them out before detaching the cover.
				view.coverView.add(view.imageLightboxIndexerView);
				view.coverView.add(view.imageLightboxGalleryView);

				FingerGestures.OnDragBegin -= ((VerticalSeparatorView)view.separatorView).onDragBeginDetected;
				FingerGestures.OnDragMove -= ((VerticalSeparatorView)view.separatorView).onDragMoveDetected;
				FingerGestures.OnDragEnd -= ((VerticalSeparatorView)view.separatorView).onDragEndDetected;
				
				view.marketDataView.remove (view.separatorView);
				
				break;
			}

		}

		// Runs for every type: the normalized rect (0,0,1,1) spans x and y from 0 to 1, so the
		// main camera covers the whole screen.
		model.scene.cameras.setRect (MyModel.Scene.CameraManager.Select.Main, new Rect (0, 0, 1, 1));
	}

	public void onFrameLoaded (MyModel model, MyView view)
	{
		// The Yes and No callbacks go on static alert events right after display, and each
		// callback detaches both, so neither fires again for a later alert.
		if (!_started) {
			model.alert.display ("\nRestore previous session ?\n", false, "Yes", "No");
			
			MyModel.Alert.OnOk += onLoadPreviousState;
			MyModel.Alert.OnCancel += onAlertClosed;
			
			_started = true;
		}
	}

	public void onFrameChange (MyModel model, MyView view)
	{

	}

	public void exit (MyModel model, MyView view)
	{
		// Unsubscribing with a newly built EventHandler removes the one added in enter, because
		// delegates are equal when target and method match.
		switch (model.m3dp.m3dp.type) {
		case M3DP.Type.MarketUtil:
			{
				//CoverView

				((CoverView)view.coverView).RaiseLogicEvent -= new EventHandler<LogicEventArgs> (view.OnHandleLogicEvent);
				RaiseLogicEvent -= new EventHandler<LogicEventArgs> (view.OnHandleLogicEvent);

				FingerGestures.OnDragBegin -= ((CoverView)view.coverView).onDragBeginDetected;
				FingerGestures.OnDragMove -= ((CoverView)view.coverView).onDragMoveDetected;
				FingerGestures.OnDragEnd -= ((CoverView)view.coverView).onDragEndDetected;

				view.remove (view.coverView);


				FingerGestures.OnDragBegin += ((VerticalSeparatorView)view.separatorView).onDragBeginDetected;
				FingerGestures.OnDragMove += ((VerticalSeparatorView)view.separatorView).onDragMoveDetected;
				FingerGestures.OnDragEnd += ((VerticalSeparatorView)view.separatorView).onDragEndDetected;
				
				view.marketDataView.add (view.separatorView);
				
				((CoverView)view.coverView).unloadBackground ();
				
				break;
			}


		case M3DP.Type.ZallanexTemplate01:
			{
				//CoverView

				((CoverView)view.coverView).RaiseLogicEvent -= new EventHandler<LogicEventArgs> (view.OnHandleLogicEvent);

				((CoverView)view.coverView).RaiseInputEvent -= new EventHandler<InputEventArgs> (view.OnHandleInputEvent);
				RaiseLogicEvent -= new EventHandler<LogicEventArgs> (view.OnHandleLogicEvent);
				RaiseInputEvent -= new EventHandler<InputEventArgs> (view.OnHandleInputEvent);

				FingerGestures.OnFingerTap -= ((CoverView)view.coverView).onFingerTapDetected;

				FingerGestures.OnDragBegin -= ((CoverView)view.coverView).onDragBeginDetected;
				FingerGestures.OnDragMove -= ((CoverView)view.coverView).onDragMoveDetected;
				FingerGestures.OnDragEnd -= ((CoverView)view.coverView).onDragEndDetected;


				// image gallery
				FingerGestures.OnDragBegin -= view.imageLightboxIndexerView.onDragBeginDetected;
				FingerGestures.OnDragMove -= view.imageLightboxIndexerView.onDragMoveDetected;
				FingerGestures.OnDragEnd -= view.imageLightboxIndexerView.onDragEndDetected;

				FingerGestures.OnDragMove -= ((ImageLightboxGalleryView)view.imageLightboxGalleryView).onDragMoveDetected;
				FingerGestures.OnPinchMove -= ((ImageLightboxGalleryView)view.imageLightboxGalleryView).onPinchMoveDetected;


				((ImageLightboxGalleryView)view.imageLightboxGalleryView).RaiseInputEvent -= new EventHandler<InputEventArgs> (view.OnHandleInputEvent);

				view.imageLightboxIndexerView.RaiseLogicEvent -= new EventHandler<LogicEventArgs> (view.OnHandleLogicEvent);

				// Children leave the cover before the cover leaves the view, the reverse of the
				// order in enter.
				view.coverView.remove(view.imageLightboxIndexerView);
				view.coverView.remove(view.imageLightboxGalleryView);

				view.remove (view.coverView);


				FingerGestures.OnDragBegin += ((VerticalSeparatorView)view.separatorView).onDragBeginDetected;
				FingerGestures.OnDragMove += ((VerticalSeparatorView)view.separatorView).onDragMoveDetected;
				FingerGestures.OnDragEnd += ((VerticalSeparatorView)view.separatorView).onDragEndDetected;
				
				view.marketDataView.add (view.separatorView);
				
				((CoverView)view.coverView).unloadBackground ();
				
				break;
			}

		}
	}

	private void onLoadPreviousState ()
	{
		// Both handlers are detached first, whichever button was pressed, so the static alert
		// events hold no reference to this state.
		MyModel.Alert.OnOk -= onLoadPreviousState;
		MyModel.Alert.OnCancel -= onAlertClosed;
		
		// A null result skips the restore: frameHistory is left unchanged and no event is raised.
		string frameHistoryStr = _model.settings.findStr (MyModel.M3DP.historyKey);
		
		if (frameHistoryStr != null) {
			_model.m3dp.frameHistory = ArrayHelper.buildArray (frameHistoryStr);
			
			// The null check covers the case where no handler is subscribed, as before enter or
			// after exit.
			if (RaiseLogicEvent != null) {
				RaiseLogicEvent (this, new LogicEventArgs (LogicEventArgs.Type.goBackFrame));
			}
		}
	}

	private void onAlertClosed ()
	{
		MyModel.Alert.OnOk -= onLoadPreviousState;
		MyModel.Alert.OnCancel -= onAlertClosed;
	}

	public void onUpdateView (MyModel model, MyView view)
	{

	}

	public void onLanguageChange (MyModel model, MyView view)
	{

	}

	public void onUpdate (MyModel model, MyView view)
	{
		// Checked every update: a non-null lightboxSelection forces the gallery fullscreen, and
		// the isComponentFullscreen check avoids setting it again each frame.
		if (model.imageData.lightboxSelection != null) {
			if (!model.display.isComponentFullscreen (view.imageLightboxGalleryView)) {
				model.display.setIsComponentFullscreen (view.imageLightboxGalleryView, true);
			}
		}
	}

	public void onInputMouseLeftClick (InputEventArgs args, MyModel model, MyView view)
	{
		// Closes the lightbox. Clearing lightboxSelection at the end is what stops onUpdate from
		// turning fullscreen back on in the next frame.
		if (model.display.isComponentFullscreen (view.imageLightboxGalleryView)) {
			model.display.setIsComponentFullscreen (view.imageLightboxGalleryView, false);

			// An image whose asset name is not found in imageData is destroyed here; one that is
			// found is kept.
			if (model.imageData.find (model.imageData.lightboxSelection.assetName) == null) {
				model.imageData.destroyImage (model.imageData.lightboxSelection);
			}

			model.imageData.lightboxSelection = null;
		}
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

	public void onInputDragStart (InputEventArgs args, MyModel model, MyView view)
	{
	}

	public void onInputDragMove (InputEventArgs args, MyModel model, MyView view)
	{
	}

	public void onInputDragRightMove (InputEventArgs args, MyModel model, MyView view)
	{
	}

	public void onInputDragEnd (InputEventArgs args, MyModel model, MyView view)
	{
	}

	public void onInputDrag2Move (InputEventArgs args, MyModel model, MyView view)
	{
	}


	public void onInputZoomIn (InputEventArgs args, MyModel model, MyView view)
	{
	}

	public void onInputZoomOut (InputEventArgs args, MyModel model, MyView view)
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
}
