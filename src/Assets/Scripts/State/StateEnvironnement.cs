/*
 * Runs the scene while this state is active. On enter it sizes the main camera and, for the
 * MarketUtil type only, adds the dynamic panel and market data view, subscribes them to
 * FingerGestures and routes their raised events to the view; exit undoes those same subscriptions
 * and removes both views. onFrameLoaded aims the camera at the loaded target. Input callbacks pass
 * drags and rotations to the scene control, target or cameras, and a left click raycasts to
 * trigger an Activator. The _asMoved flag is shared by the drag, stationary and update handlers.
 */
using System;
using UnityEngine;
using HutongGames.PlayMaker;


public class StateEnvironnement : IState
{
	/// <summary>
	/// Set by the drag-move and stationary handlers and cleared at the end of every onUpdate, so
	/// between two updates only the first of those events reaches the control, and an update that
	/// follows one skips auto-forward.
	/// </summary>
	bool _asMoved ;
	// Use this for initialization
	public StateEnvironnement (MyModel model, MyView view)
	{	
		_asMoved = false ;
	}


	public void enter(MyModel model, MyView view)
	{
		// The camera rectangle is set for every M3DP type, but gestures are wired only in the
		// MarketUtil case below, so other types get no input from this state.
		model.scene.cameras.setRect(MyModel.Scene.CameraManager.Select.Main,model.display.cameraRect) ;

		switch (model.m3dp.m3dp.type) 
		{
			case M3DP.Type.MarketUtil : 

				view.add(view.dynamicPannel) ;	
				view.add(view.marketDataView) ;

				// OnDragMove, OnDragEnd and OnPinchMove are also subscribed by marketDataView
				// below, so each of those gestures reaches both views.
				FingerGestures.OnFingerTap 			+= view.dynamicPannel.onFingerTapDetected ;
				FingerGestures.OnFingerStationary 	+= view.dynamicPannel.onStationnaryDetected;
				FingerGestures.OnDragMove 			+= view.dynamicPannel.onDragMoveDetected ;
				FingerGestures.OnDragEnd 			+= view.dynamicPannel.onDragEndDetected;
				FingerGestures.OnTwoFingerDragMove 	+= view.dynamicPannel.onDrag2MoveDetected ;
				FingerGestures.OnPinchBegin 		+= view.dynamicPannel.onPinchStartDetected ;
				FingerGestures.OnPinchMove 			+= view.dynamicPannel.onPinchMoveDetected ;
				FingerGestures.OnPinchEnd 			+= view.dynamicPannel.onPinchEndDetected ;	
				FingerGestures.OnRotationBegin 		+= view.dynamicPannel.onRotationStartDetected;
				FingerGestures.OnRotationMove 		+= view.dynamicPannel.onRotationMoveDetected ;
				FingerGestures.OnRotationEnd 		+= view.dynamicPannel.onRotationEndDetected;


				FingerGestures.OnDragBegin 					+= view.marketDataView.onDragBeginDetected;
				FingerGestures.OnDragMove 					+= view.marketDataView.onDragMoveDetected ;
				FingerGestures.OnDragEnd 					+= view.marketDataView.onDragEndDetected;
				FingerGestures.OnPinchMove 					+= view.marketDataView.onPinchMoveDetected;


				// Each += here needs the matching -= in exit, since entering again without exiting
				// would attach the handler a second time and it would fire twice.
				view.dynamicPannel.RaiseInputEvent 			+= view.OnHandleInputEvent;

				view.marketDataView.RaiseInputEvent 			+= view.OnHandleInputEvent;
				view.marketDataView.RaiseLogicEvent 			+= view.OnHandleLogicEvent;

				break ;
		}

	}


	void initCamera(MyModel model)
	{
		GameObject pivot = model.loadPrefab("CameraPivot") ;
		if(pivot)
		{
		}

	}

	void clearCamera(MyModel model)
	{
	}

	public void onFrameLoaded(MyModel model, MyView view)
	{	
		// Unity's object test skips camera setup when there is no target or it was destroyed.
		if(model.scene.objects.target)
		{
			model.scene.cameras.observe(MyModel.Scene.CameraManager.Select.Main,
			                            model.scene.objects.target,
			                            model.scene.objects.scenePivot,
			                            true);
			// Stores the target's current pose after the camera is aimed at it.
			model.scene.target.savePositionAndRotation();
		}
	


		// The controller view sits inside the dynamic panel and is shown only when at least one
		// fixed or following viewpoint exists.
		if(model.scene.control.fixedViewPointCount>0
		   || model.scene.control.followingViewPointCount>0)
					view.dynamicPannel.add(view.controllerView);

		initCamera(model);

	}

	public void onFrameChange(MyModel model, MyView view)
	{

	}


	public void exit(MyModel model, MyView view)
	{

		// Auto-forward is switched off before the controller is removed.
		model.scene.control.autoForward = false ;
		model.scene.control.removeController() ;

		model.scene.target.resetTargetData() ;
		
		clearCamera(model) ;
		// Removed whether or not onFrameLoaded added it.
		view.dynamicPannel.remove(view.controllerView);
		
		switch (model.m3dp.m3dp.type) 
		{
		case M3DP.Type.MarketUtil : 

			FingerGestures.OnFingerTap 			-= view.dynamicPannel.onFingerTapDetected ;
			FingerGestures.OnFingerStationary 	-= view.dynamicPannel.onStationnaryDetected;
			FingerGestures.OnDragMove 			-= view.dynamicPannel.onDragMoveDetected ;
			FingerGestures.OnDragEnd 			-= view.dynamicPannel.onDragEndDetected;
			FingerGestures.OnTwoFingerDragMove 	-= view.dynamicPannel.onDrag2MoveDetected ;
			FingerGestures.OnPinchBegin 		-= view.dynamicPannel.onPinchStartDetected ;
			FingerGestures.OnPinchMove 			-= view.dynamicPannel.onPinchMoveDetected ;
			FingerGestures.OnPinchEnd 			-= view.dynamicPannel.onPinchEndDetected ;	
			FingerGestures.OnRotationBegin 		-= view.dynamicPannel.onRotationStartDetected;
			FingerGestures.OnRotationMove 		-= view.dynamicPannel.onRotationMoveDetected ;
			FingerGestures.OnRotationEnd 		-= view.dynamicPannel.onRotationEndDetected;


			FingerGestures.OnDragBegin 					-= view.marketDataView.onDragBeginDetected;
			FingerGestures.OnDragMove 					-= view.marketDataView.onDragMoveDetected ;
			FingerGestures.OnDragEnd 					-= view.marketDataView.onDragEndDetected;
			FingerGestures.OnPinchMove 					-= view.marketDataView.onPinchMoveDetected;


			view.marketDataView.RaiseInputEvent 			-= view.OnHandleInputEvent;
			view.marketDataView.RaiseLogicEvent 			-= view.OnHandleLogicEvent;


			view.dynamicPannel.RaiseInputEvent 			-= view.OnHandleInputEvent;
			// The panel's input event is unsubscribed first, then both views are taken out of the
			// view.
			view.remove(view.dynamicPannel) ;
			view.remove(view.marketDataView) ;


			break ;
		}

	}

	public void onUpdateView(MyModel model, MyView view)
	{	


	}

	public void onLanguageChange(MyModel model, MyView view)
	{

	}
	
	public void onUpdate(MyModel model, MyView view)
	{
		if(!_asMoved && model.scene.control.autoForward)
		{
			model.scene.control.onAutoForward(model.scene) ;
		}

		_asMoved = false ;

	}

	/// <summary>
	/// Builds a ray from the camera position through the screen point placed on the near clip
	/// plane, tests it against colliders up to 1000 units away, and calls onTapActivate when the
	/// hit object itself carries an Activator.
	/// </summary>
	private void lauchActivator(Vector3 fingerPos,MyModel model)
	{	
		Ray ray ;
		Vector3 farPoint = fingerPos ;
		
		farPoint.z = model.scene.mainCamera.camera.nearClipPlane ;
		Vector3 FarPointInWorld = model.scene.mainCamera.camera.ScreenToWorldPoint(farPoint) ;
		
		ray  = new Ray (model.scene.mainCamera.transform.position,
		                FarPointInWorld-model.scene.mainCamera.transform.position) ;
		
		RaycastHit hit = new RaycastHit() ;
		
		if (Physics.Raycast (ray, out hit, 1000f)) 
		{	
			
			Activator a ;
			// Assignment inside the condition relies on Unity's object-to-bool test, which is
			// false when GetComponent finds nothing.
			if(a = hit.transform.gameObject.GetComponent<Activator>())
			{
				a.onTapActivate() ;
			}
		}
	}

	public void onInputMouseLeftClick(InputEventArgs args, MyModel model, MyView view)
	{	

		// Flips Y from a top-left origin to Unity's bottom-left screen space, for example y 100 on
		// a 768-pixel-high screen becomes 668.
		lauchActivator(new Vector3(args.oPoint.x,Screen.height-args.oPoint.y,0),model) ;




	}


	public void onInputMouseLeft2Click(InputEventArgs args, MyModel model, MyView view)
	{

	}


	public void onInputMouseRightClick(InputEventArgs args, MyModel model, MyView view)
	{
	}


	public void onInputMouseLeftStationnary(InputEventArgs args, MyModel model, MyView view)
	{
		// In manual X or Y rotation the stationary event is ignored.
		bool manualRotationMode = 
			( model.scene.target.rotationState == MyModel.Scene.TargetManager.RotationState.ManualXRotation
			||model.scene.target.rotationState == MyModel.Scene.TargetManager.RotationState.ManualYRotation);
		if(!_asMoved && !manualRotationMode)
		{
			model.scene.control.onDragStay(args.oPoint,args.time,model.scene) ;
			_asMoved = true;
		}
	}

	public void onInputDragStart(InputEventArgs args, MyModel model, MyView view)
	{	
	}

	public void onInputDragMove(InputEventArgs args, MyModel model, MyView view)
	{	
		bool manualRotationMode = 
			(model.scene.target.rotationState == MyModel.Scene.TargetManager.RotationState.ManualXRotation
			||  model.scene.target.rotationState == MyModel.Scene.TargetManager.RotationState.ManualYRotation);
				

		if(!_asMoved && !manualRotationMode)
		{
			model.scene.control.onDragMove(args.oPoint,args.dPoint,args.time,model.scene) ;
			_asMoved = true;
		}				
		else if(manualRotationMode)
		{
			// Deltas are origin minus destination, for example oPoint (200,300) and dPoint
			// (190,320) give px 10 and py -20.
			float px = args.oPoint.x - args.dPoint.x;
			float py = args.oPoint.y - args.dPoint.y;
			// Both manual axes use the X component of rotateSpeed, scaled by the event time.
			float r = args.time*model.param.scene.rotateSpeed.x ;

			// ManualXRotation turns the camera about the sticked object by py on the first axis,
			// ManualYRotation by px on the second; this branch neither checks nor sets _asMoved.
			if(model.scene.target.rotationState == MyModel.Scene.TargetManager.RotationState.ManualXRotation)
			{
				model.scene.cameras.rotateAround(MyModel.Scene.CameraManager.Select.Main,
				                                 model.scene.cameras.stickedGameObject, py,0f,0f,r) ;
			}
			else if(model.scene.target.rotationState == MyModel.Scene.TargetManager.RotationState.ManualYRotation)
			{
				model.scene.cameras.rotateAround(MyModel.Scene.CameraManager.Select.Main,
				                                 model.scene.cameras.stickedGameObject, 0f,px,0f,r) ;
			}

		}


	}

	public void onInputDragRightMove(InputEventArgs args, MyModel model, MyView view)
	{
		
	}

	public void onInputDragEnd(InputEventArgs args, MyModel model, MyView view)
	{	
		// Ending any drag leaves manual rotation mode.
		model.scene.target.breakManualRotation();
	}

	public void onInputDrag2Move(InputEventArgs args, MyModel model, MyView view)
	{	
		// Two-finger drags go to the control on every event, without the _asMoved gate.
		model.scene.control.onDrag2Move(args.oPoint,args.dPoint,args.time,model.scene) ;
	}

	public void onInputZoomIn(InputEventArgs args, MyModel model, MyView view)
	{	

	}
	
	public void onInputZoomOut(InputEventArgs args, MyModel model, MyView view)
	{
	}

	public void onInputRotation(InputEventArgs args, MyModel model, MyView view)
	{
		// Without a target the rotation gesture is dropped.
		GameObject go = model.scene.objects.target;
		if(go == null)
			return ;

		// Rolls the target about its local Z axis by the gesture angle, at the Z component of
		// rotateSpeed times the event time.
		model.scene.target.rotateAroundLocal(
					new Vector3(0f,0f,args.fDelta),
					args.time*model.param.scene.rotateSpeed.z) ;
	
	}

	public void onInputLongPress(InputEventArgs args, MyModel model, MyView view)
	{
		
	}

	public void onInputLongPress3(InputEventArgs args, MyModel model, MyView view)
	{
		
	}

}
