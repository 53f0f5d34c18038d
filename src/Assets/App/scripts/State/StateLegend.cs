/*
 * Implements the IState interface for a legend screen: enter resets the single-part mode and puts
 * the legend, hotspot, popup and point-of-view views into the dynamic panel. For the MarketUtil
 * scene type, enter also attaches the dynamic panel and market data view to the view and
 * subscribes them, plus the legend panel, to the static FingerGestures events. exit undoes the
 * same steps under the same type case. Drag, two-finger drag, pinch and rotation inputs turn, move
 * or zoom the target or the camera within the camera manager's limits. A long press raycasts for a
 * legend part and opens its popup window.
 */
using UnityEngine;
using System;

public class StateLegend : IState
{
	/// <summary>
	/// The constructor stores nothing; every method gets model and view as arguments.
	/// </summary>
	public StateLegend (MyModel model, MyView view)
	{
	}
	
	/// <summary>
	/// Clearing modeOnlyUActive matters because onInputLongPress returns at once while that flag is
	/// set, so a stale true would block every long press in this state.
	/// </summary>
	public void enter(MyModel model, MyView view)
	{
		// INIT
		model.legend.modeOnlyUActive = false;
		
		// CAMERA
		model.scene.cameras.setRect(MyModel.Scene.CameraManager.Select.Main, model.display.cameraRect);
		
		// LEGEND PART
		view.legendPannel.RaiseInputEvent += new EventHandler<InputEventArgs>(view.OnHandleInputEvent);
		
		// HOTSPOT PART
		view.hotspotView.RaiseInputEvent += new EventHandler<InputEventArgs>(view.OnHandleInputEvent);
		
		
		// POPUPVIEW
		view.dynamicPannel.add (view.legendPannel);
		// These four views are added to the dynamic panel for every scene type, but the dynamic
		// panel itself only joins the view inside the MarketUtil case below.
		view.dynamicPannel.add (view.hotspotView);
		view.dynamicPannel.add (view.popupView);
		view.dynamicPannel.add (view.povView);
		
		// MARKET DATA PART
		switch (model.m3dp.m3dp.type) {
		case M3DP.Type.MarketUtil:
			
			// ADD UI COMPONENT
			view.add (view.dynamicPannel);
			view.add(view.marketDataView);
						
			// ADD EVENT
			FingerGestures.OnFingerTap += view.dynamicPannel.onFingerTapDetected;
			FingerGestures.OnDragMove += view.dynamicPannel.onDragMoveDetected;
			FingerGestures.OnDragEnd += view.dynamicPannel.onDragEndDetected;
			FingerGestures.OnTwoFingerDragMove += view.dynamicPannel.onDrag2MoveDetected;
			FingerGestures.OnPinchBegin += view.dynamicPannel.onPinchStartDetected;
			FingerGestures.OnPinchMove += view.dynamicPannel.onPinchMoveDetected;
			FingerGestures.OnPinchEnd += view.dynamicPannel.onPinchEndDetected;
			FingerGestures.OnLongPress += view.dynamicPannel.onLongPressDetected;
			FingerGestures.OnFingerLongPress += view.dynamicPannel.onFingerLongPressDetected;
			FingerGestures.OnDragBegin += view.marketDataView.onDragBeginDetected;
			FingerGestures.OnDragMove += view.marketDataView.onDragMoveDetected;
			FingerGestures.OnDragEnd += view.marketDataView.onDragEndDetected;
			// Drag moves fan out to three listeners: dynamic panel, market data view and legend
			// panel. A multicast delegate calls them in the order they were added.
			FingerGestures.OnDragMove += view.legendPannel.onDragMoveDetected;
			FingerGestures.OnPinchMove += view.marketDataView.onPinchMoveDetected;
			FingerGestures.OnTwoFingerLongPress += view.marketDataView.onTwoFingerLongPress;
			
			// INPUT EVENT
			view.dynamicPannel.RaiseInputEvent += new EventHandler<InputEventArgs>(view.OnHandleInputEvent);
			view.marketDataView.RaiseInputEvent += new EventHandler<InputEventArgs>(view.OnHandleInputEvent);
			view.marketDataView.RaiseLogicEvent += new EventHandler<LogicEventArgs>(view.OnHandleLogicEvent);
			break;
		}
	}
	
	/// <summary>
	/// Camera framing and animation run only when a target exists and is not static; for a static
	/// target the camera is not sent to observe it.
	/// </summary>
	public void onFrameLoaded(MyModel model, MyView view)
	{
		model.scene.renderFrameText(model, view);
		
		// CAMERA
		if( model.scene.objects.target && !model.scene.target.isStatic )
		{
			model.scene.cameras.observe(MyModel.Scene.CameraManager.Select.Main, model.scene.objects.target, model.scene.objects.scenePivot, true);
			model.scene.target.applyStartPointOfView();
			
			
			// ANIMATION
			if(model.scene.animations.containsAnimation(model.scene.objects.target)) {
				// The animation player view is added only when the target has an animation, but
				// exit removes it every time.
				view.add(view.animationPlayerView);
				model.scene.animations.push(model.scene.objects.target);
			}
		}
		
	}
	public void onFrameChange(MyModel model, MyView view)
	{
	}
	
	/// <summary>
	/// Model-side cleanup runs before the views are detached from the dynamic panel: the hotspot is
	/// closed, legend and hotspot get setOut, popups are destroyed and target data is reset.
	/// </summary>
	public void exit(MyModel model, MyView view)
	{
		// INIT
		model.hotspot.close();
		model.display.setOut(model, view.legendPannel, view.legendPannel.Pannel);
		model.display.setOut(model, view.hotspotView, view.hotspotView.rectIdentifier);
		model.popup.destroyAll();
		model.scene.target.resetTargetData();
		
		// POPUP
		view.dynamicPannel.remove (view.legendPannel);
		view.dynamicPannel.remove (view.popupView);
		view.dynamicPannel.remove (view.hotspotView);
		view.dynamicPannel.remove (view.povView);
		
		// ANIMATION
		view.remove(view.animationPlayerView);
		
		// HN LEGEND PART
		view.legendPannel.RaiseInputEvent -= new EventHandler<InputEventArgs>(view.OnHandleInputEvent);
		
		// HOTSPOT PART
		view.hotspotView.RaiseInputEvent -= new EventHandler<InputEventArgs>(view.OnHandleInputEvent);
		
		// MARKET DATA PART
		switch (model.m3dp.m3dp.type) {
		case M3DP.Type.MarketUtil:
			
			// REMOVE UI COMPONENT
			view.remove (view.dynamicPannel);
			view.remove(view.marketDataView);
			
			// REMOVE EVENT
			FingerGestures.OnFingerTap -= view.dynamicPannel.onFingerTapDetected;
			FingerGestures.OnDragMove -= view.dynamicPannel.onDragMoveDetected;
			FingerGestures.OnDragEnd -= view.dynamicPannel.onDragEndDetected;
			FingerGestures.OnTwoFingerDragMove -= view.dynamicPannel.onDrag2MoveDetected;
			FingerGestures.OnPinchBegin -= view.dynamicPannel.onPinchStartDetected;
			FingerGestures.OnPinchMove -= view.dynamicPannel.onPinchMoveDetected;
			FingerGestures.OnPinchEnd -= view.dynamicPannel.onPinchEndDetected;
			FingerGestures.OnLongPress -= view.dynamicPannel.onLongPressDetected;
			FingerGestures.OnFingerLongPress -= view.dynamicPannel.onFingerLongPressDetected;
			FingerGestures.OnDragBegin -= view.marketDataView.onDragBeginDetected;
			FingerGestures.OnDragMove -= view.marketDataView.onDragMoveDetected;
			FingerGestures.OnDragEnd -= view.marketDataView.onDragEndDetected;
			FingerGestures.OnDragMove -= view.legendPannel.onDragMoveDetected;
			FingerGestures.OnPinchMove -= view.marketDataView.onPinchMoveDetected;
			FingerGestures.OnTwoFingerLongPress -= view.marketDataView.onTwoFingerLongPress;
			
			// REMOVE INPUT EVENT
			view.marketDataView.RaiseInputEvent -= new EventHandler<InputEventArgs>(view.OnHandleInputEvent);
			view.marketDataView.RaiseLogicEvent -= new EventHandler<LogicEventArgs>(view.OnHandleLogicEvent);
			view.dynamicPannel.RaiseInputEvent -= new EventHandler<InputEventArgs>(view.OnHandleInputEvent);
			break;
		}
	}
	
	public void onUpdate(MyModel model, MyView view)
	{
		
	}
	
	public void onUpdateView(MyModel model, MyView view)
	{
		
	}
	
	public void onLanguageChange(MyModel model, MyView view)
	{
		// Rebuilds legend part content and popup window content when the language changes.
		model.legend.reloadPartContent(model, view);
		model.popup.updateWindowContent(model);
	}

	public void onInputMouseLeftClick(InputEventArgs args, MyModel model, MyView view)
	{
	}
	
	/// <summary>
	/// Finds the legend label under a touch. It flips y against Screen.height and subtracts the
	/// legend rect's top. Each item rect is shifted right by the legend's x and up by the scroll
	/// offset. For example, height 800, oPoint.y 600 and legendRect.y 100 give p.y 100. An item at
	/// y 150 with scroll.y 60 tests at y 90. It returns the first part that contains the point, or
	/// null.
	/// </summary>
	private MyModel.Legend.Part checkLabelClick( InputEventArgs args, MyModel model, MyView view )
	{
		Rect r;
		Vector2 p = new Vector2(args.oPoint.x, Screen.height - args.oPoint.y - model.display.legendRect.y);
		foreach(MyModel.Legend.Part item in model.legend.listParts)
		{
			r = new Rect(item.itemRect);
			r.x += model.display.legendRect.x;
			r.y -= view.legendPannel.scroll.y;
			if( r.Contains(p) ) return item;
		}
		return null;
	}

	/// <summary>
	/// Casts a ray from the main camera's position through the touch point. It returns the legend
	/// part whose entitle matches the name of the hit transform. It returns null on a miss or when
	/// the name is not a known part.
	/// </summary>
	private MyModel.Legend.Part checkObjectClick( InputEventArgs args, MyModel model )
	{
		Ray ray;
		Vector3 pu, p1, p2;
		RaycastHit hit;
		
		GameObject cam = model.scene.mainCamera;
		// Depth 1 puts the screen point one unit in front of the camera, so p1 minus the camera
		// position gives the ray direction through the touch.
		pu = new Vector3(args.oPoint.x, args.oPoint.y, 1);
		p1 = cam.camera.ScreenToWorldPoint( pu );
		p2 = p1 - cam.transform.position;
		ray = new Ray(cam.transform.position, p2);
		
		hit = new RaycastHit();
		Debug.DrawLine(cam.transform.position, p2);
		
		// Only the first collider within 1000 units counts; objects farther away cannot be picked.
		if(Physics.Raycast(ray, out hit, 1000)) {
			if(model.legend.containsPartEntitle(hit.transform.name)) {
				return model.legend.getPartFromEntitle( hit.transform.name );
			}
		}
		
		return null;
	}

	public void onInputMouseLeft2Click(InputEventArgs args, MyModel model, MyView view)
	{
	}

	public void onInputMouseRightClick(InputEventArgs args, MyModel model, MyView view)
	{
	}

	public void onInputMouseLeftStationnary(InputEventArgs args, MyModel model, MyView view)
	{
	}

	public void onInputDragStart(InputEventArgs args, MyModel model, MyView view)
	{
	}

	/// <summary>
	/// The deltas are origin minus current point, and rotateSpeed.x scales the step. For a
	/// non-static target, a manual axis lock zeroes one delta and blocked camera directions zero
	/// their delta, then the target turns about local Y by dAngleX and X by -dAngleY. For example,
	/// oPoint.x 300 and dPoint.x 280 give 20, which is dropped if canMoveRight is false.
	/// </summary>
	public void onInputDragMove(InputEventArgs args, MyModel model, MyView view)
	{
		GameObject target = model.scene.objects.target;
		float dAngleX, dAngleY, dTime;
		if(!target) return;
		dAngleX = args.oPoint.x - args.dPoint.x;
		dAngleY = args.oPoint.y - args.dPoint.y;
		dTime = args.time * model.param.scene.rotateSpeed.x;
		
		if( !model.scene.target.isStatic )
		{
			// manual x or y
			if( model.scene.target.rotationState == MyModel.Scene.TargetManager.RotationState.ManualXRotation )
			{
				// Under a manual X lock only the horizontal drag is kept.
				dAngleY = 0;
			}
			else if( model.scene.target.rotationState == MyModel.Scene.TargetManager.RotationState.ManualYRotation )
			{
				dAngleX = 0;
			}
			
			// right/left
			if( dAngleX < 1e-5 && !model.scene.cameras.canMoveLeft() ) dAngleX = 0;
			else if( dAngleX > 1e-5 && !model.scene.cameras.canMoveRight() ) dAngleX = 0;
			
			// down/up
			if( dAngleY < 1e-5 && !model.scene.cameras.canMoveDown() ) dAngleY = 0;
			else if( dAngleY > 1e-5 && !model.scene.cameras.canMoveUp() ) dAngleY = 0;
			
			model.scene.target.rotateAroundLocal(new Vector3(0, dAngleX), dTime, new Vector3(-dAngleY, 0), dTime);
		}
		else
		{
			// A static target stays still and the main camera turns instead, with the axes
			// swapped: dAngleY drives X and -dAngleX drives Y.
			model.scene.cameras.rotate(MyModel.Scene.CameraManager.Select.Main, dAngleY, -dAngleX, 0, dTime);
		}
	}

	public void onInputDragRightMove(InputEventArgs args, MyModel model, MyView view)
	{
	}

	public void onInputDragEnd(InputEventArgs args, MyModel model, MyView view)
	{
		// Ends the manual rotation state once the finger lifts.
		model.scene.target.breakManualRotation();
	}

	/// <summary>
	/// Projects both touch points into the world at the target's depth and moves the target by
	/// their scaled difference. The factor is 2 × (rotateSpeed.x / defaultRotateSpeed.x / 3). At
	/// default speed that is 2/3, so a world offset of (0.3, 0, 0) moves the target by (0.2, 0, 0).
	/// </summary>
	public void onInputDrag2Move(InputEventArgs args, MyModel model, MyView view)
	{
		GameObject target = model.scene.objects.target;
		if(!target) return;
		if(!model.scene.target.isStatic)
		{
			// find projection point
			float d;
			Vector3 
				pi1, pi2, 
				r;
			d = target.transform.localPosition.z;
			// For example, a target at z 2 is projected as if at 5.
			if(d < 5) d = 5; // near clamp range
			pi1 = model.scene.mainCamera.camera.ScreenToWorldPoint( new Vector3( args.oPoint.x, args.oPoint.y, d ) );
			pi2 = model.scene.mainCamera.camera.ScreenToWorldPoint( new Vector3( args.dPoint.x, args.dPoint.y, d ) );
			r = (pi2 - pi1) * 2 * (model.param.scene.rotateSpeed.x / model.param.scene.defaultRotateSpeed.x/3);
			
			// check camera range
			if( r.x < 0 && !model.scene.cameras.canMoveRight() ) r.x = 0;
			else if( r.x > 0 && !model.scene.cameras.canMoveLeft() ) r.x = 0;
			// The sign mapping here is the reverse of onInputDragMove: a negative y needs
			// canMoveUp.
			if( r.y < 0 && !model.scene.cameras.canMoveUp() ) r.y = 0;
			else if( r.y > 0 && !model.scene.cameras.canMoveDown() ) r.y = 0;
			
			model.scene.target.translate( r );
		}
	}

	public void onInputZoomIn(InputEventArgs args, MyModel model, MyView view)
	{
		if(model.scene.target.isStatic)return;
		if(model.scene.cameras.canZoomIn())
		{
			// The pinch delta is divided by 20 and scaled by the zoom speed ratio. For example,
			// fDelta 40 at default speed zooms in by 2.
			float dz = args.fDelta / 20 * (model.param.scene.zoomSpeed / model.param.scene.defaultZoomSpeed);
			model.scene.cameras.zoomIn(MyModel.Scene.CameraManager.Select.Main, dz);
		}
	}

	public void onInputZoomOut(InputEventArgs args, MyModel model, MyView view)
	{
		if(model.scene.target.isStatic)return;
		if(model.scene.cameras.canZoomOut())
		{
			float dz = args.fDelta / 20 * (model.param.scene.zoomSpeed / model.param.scene.defaultZoomSpeed);
			// zoomOut gets the magnitude, so a negative pinch delta still zooms by a positive
			// amount.
			model.scene.cameras.zoomOut(MyModel.Scene.CameraManager.Select.Main, Mathf.Abs(dz));
		}
	}

	public void onInputRotation(InputEventArgs args, MyModel model, MyView view)
	{
		GameObject target = model.scene.objects.target;
		if(!target) return;
		// A twist gesture rolls the target about its local Z axis by fDelta; unlike drags it does
		// not check isStatic.
		model.scene.target.rotateAroundLocal(new Vector3(0,0,args.fDelta), args.time * model.param.scene.rotateSpeed.x);
	}

	/// <summary>
	/// Works only when the target allows the single-part mode and that mode is not already active.
	/// A miss, an unknown part or a hidden part ends the press. Otherwise the mode starts on the
	/// part, and its popup window is sized, placed at the touch point and opened alone.
	/// </summary>
	public void onInputLongPress(InputEventArgs args, MyModel model, MyView view)
	{
		if(model.scene.target.allowModeOnlyU()) {
			// hotspot
			MyModel.Legend.Part p;
			if(!model.legend.modeOnlyUActive)
			{
				p = checkObjectClick(args, model);
				if(p == null || p.isHidden) {
					return;
				}
			}
			else
			{
				return;
			}
			model.legend.startModeOnlyU(p);
			model.popup.computeWindowSize(p.popupWindowId, model);
			model.popup.computeWindowPosition(p.popupWindowId, args.oPoint, model);
			model.popup.openSingleWindow(p.popupWindowId);
		}
	}

	public void onInputLongPress3(InputEventArgs args, MyModel model, MyView view)
	{
	}
}
