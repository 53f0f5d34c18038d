/*
 * Shows the market data view as the base state and routes drag and pinch gestures and its input
 * and logic events to it. For ZallanexTemplate01 it also nests the image lightbox indexer inside
 * that view, with its own drag and logic wiring; other content types get nothing attached. Each
 * frame load renders the frame text, and exit removes that text before undoing the wiring from
 * enter.
 */
using UnityEngine;

using System;


public class StateEmpty : IState
{
	/// <summary>
	/// Keeps no state; enter and exit work only from the arguments passed to each call.
	/// </summary>
	public StateEmpty (MyModel model, MyView view)
	{
	}

	public void enter (MyModel model, MyView view)
	{
		// Handlers go on static FingerGestures events, so exit must remove the same ones for the
		// same type; a second enter with no exit in between would make every handler fire twice.
		switch (model.m3dp.m3dp.type) {
		case M3DP.Type.MarketUtil:
			{
				view.add (view.marketDataView);
				
				FingerGestures.OnDragBegin += view.marketDataView.onDragBeginDetected;
				FingerGestures.OnDragMove += view.marketDataView.onDragMoveDetected;
				FingerGestures.OnDragEnd += view.marketDataView.onDragEndDetected;
				
				// Pinch goes only to the market data view.
				FingerGestures.OnPinchMove += view.marketDataView.onPinchMoveDetected;
				
				view.marketDataView.RaiseInputEvent += new EventHandler<InputEventArgs> (view.OnHandleInputEvent);
				view.marketDataView.RaiseLogicEvent += new EventHandler<LogicEventArgs> (view.OnHandleLogicEvent);

				break;
			}


		case M3DP.Type.ZallanexTemplate01:
			{
				view.add (view.marketDataView);

				// image gallery indexer
				view.marketDataView.add (view.imageLightboxIndexerView);
				
				// The market data view and the indexer subscribe to the same drag events, so every
				// drag reaches both.
				FingerGestures.OnDragBegin += view.marketDataView.onDragBeginDetected;
				FingerGestures.OnDragMove += view.marketDataView.onDragMoveDetected;
				FingerGestures.OnDragEnd += view.marketDataView.onDragEndDetected;


				// image gallery indexer
				FingerGestures.OnDragBegin += view.imageLightboxIndexerView.onDragBeginDetected;
				FingerGestures.OnDragMove += view.imageLightboxIndexerView.onDragMoveDetected;
				FingerGestures.OnDragEnd += view.imageLightboxIndexerView.onDragEndDetected;

				
				FingerGestures.OnPinchMove += view.marketDataView.onPinchMoveDetected;
				
				view.marketDataView.RaiseInputEvent += new EventHandler<InputEventArgs> (view.OnHandleInputEvent);
				view.marketDataView.RaiseLogicEvent += new EventHandler<LogicEventArgs> (view.OnHandleLogicEvent);

				view.imageLightboxIndexerView.RaiseLogicEvent += new EventHandler<LogicEventArgs> (view.OnHandleLogicEvent);
				
				break;
			}
			
		default:
			{
				break;
			}
		}
	}

	public void onFrameLoaded (MyModel model, MyView view)
	{
		// Runs on every frame load, not once; in this class the text is destroyed only in exit.
		model.scene.renderFrameText(model, view);
	}

	public void onFrameChange (MyModel model, MyView view)
	{

	}

	public void exit (MyModel model, MyView view)
	{
		// Frame text is destroyed first, for every type, before the type-specific unwiring.
		model.scene.destroyFrameText(model);

		switch (model.m3dp.m3dp.type) {
		case M3DP.Type.MarketUtil:
			{
				FingerGestures.OnDragBegin -= view.marketDataView.onDragBeginDetected;
				FingerGestures.OnDragMove -= view.marketDataView.onDragMoveDetected;
				FingerGestures.OnDragEnd -= view.marketDataView.onDragEndDetected;
				
				FingerGestures.OnPinchMove -= view.marketDataView.onPinchMoveDetected;
				
				// A new EventHandler built from the same method still removes the one added in
				// enter, since delegate equality compares target and method.
				view.marketDataView.RaiseInputEvent -= new EventHandler<InputEventArgs> (view.OnHandleInputEvent);
				view.marketDataView.RaiseLogicEvent -= new EventHandler<LogicEventArgs> (view.OnHandleLogicEvent);

				view.remove (view.marketDataView);
				
				break;
			}


		case M3DP.Type.ZallanexTemplate01:
			{
				FingerGestures.OnDragBegin -= view.marketDataView.onDragBeginDetected;
				FingerGestures.OnDragMove -= view.marketDataView.onDragMoveDetected;
				FingerGestures.OnDragEnd -= view.marketDataView.onDragEndDetected;


				// image gallery indexer
				FingerGestures.OnDragBegin -= view.imageLightboxIndexerView.onDragBeginDetected;
				FingerGestures.OnDragMove -= view.imageLightboxIndexerView.onDragMoveDetected;
				FingerGestures.OnDragEnd -= view.imageLightboxIndexerView.onDragEndDetected;
				
				FingerGestures.OnPinchMove -= view.marketDataView.onPinchMoveDetected;
				
				view.marketDataView.RaiseInputEvent -= new EventHandler<InputEventArgs> (view.OnHandleInputEvent);
				view.marketDataView.RaiseLogicEvent -= new EventHandler<LogicEventArgs> (view.OnHandleLogicEvent);

				view.imageLightboxIndexerView.RaiseLogicEvent -= new EventHandler<LogicEventArgs> (view.OnHandleLogicEvent);

				// The market data view leaves the root view before the indexer is taken out of it.
				// StateCover nests this same indexer in the cover view, so it is detached from the
				// market data view here.
				view.remove (view.marketDataView);

				view.marketDataView.remove (view.imageLightboxIndexerView);
				
				break;
			}
			
		default:
			{
				break;
			}
		}
	}

	public void onUpdateView (MyModel model, MyView view)
	{

	}

	public void onLanguageChange (MyModel model, MyView view)
	{

	}

	public void onUpdate (MyModel model, MyView view)
	{

	}

	public void onInputMouseLeftClick (InputEventArgs args, MyModel model, MyView view)
	{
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
