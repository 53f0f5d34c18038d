/*
 * Root view that builds every sub view from the model and keeps a list of active components. add,
 * remove and removeAll only queue changes. update applies them first and then calls update on each
 * active component, while updateView calls updateView on each of them. Logic and input events
 * passed to the handlers are re-raised with this view as sender.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using static M3DP;

public class MyView : IViewComponent
{
	// Sub views
	public IViewComponent actionPieMenuView;
	public IViewComponent animationPlayerView;
	public IViewComponent answerPieMenuView;
	public IViewComponent controllerView; // compass button view
	public IViewComponent coverView;
	public IViewComponent coverFlowView;
	public DynamicPannel dynamicPannel;
	public HotspotView hotspotView;
	public IViewComponent imagePannelView;
	public IViewComponent imageLightboxGalleryView;
	public ImageGalleryIndexerView imageLightboxIndexerView;
	public LegendPannel legendPannel;
	public IViewComponent loadingView;
	public IViewComponent loadingView2;
	public MarketDataView marketDataView;
	public IViewComponent marketToolsView;
	public PieMenuView pieMenuView;
	public IViewComponent popupView;
	public IViewComponent povView;
	public IViewComponent qcmView;
	public IViewComponent searchToolView;
	public IViewComponent separatorView;
	public IViewComponent sceneSwitchView;
	public IViewComponent vendorLinkView;
	
	private List<IViewComponent> _toAdd;
	private List<IViewComponent> _toRemove;
	private List<IViewComponent> _components;
	
	/// <summary>
	/// Builds the sub views but activates none; each must be passed to add before it is updated.
	/// </summary>
	public MyView(MyModel model)
	{
		_toRemove = new List<IViewComponent>();
		_toAdd = new List<IViewComponent>();
		_components = new List<IViewComponent>();
		
		actionPieMenuView =			new ActionPieMenuView(model);
		animationPlayerView =		new AnimationPlayerView(model);
		answerPieMenuView =			new AnswerPieMenuView(model);
		controllerView =			new ControllerView(model);
		coverView =					new CoverView(model);
		coverFlowView =				new CoverFlowView(model);
		dynamicPannel =				new DynamicPannel(model);
		hotspotView =				new HotspotView(model);
		imageLightboxGalleryView =	new ImageLightboxGalleryView(model);
		imageLightboxIndexerView =	new ImageGalleryIndexerView(model);
		legendPannel =				new LegendPannel(model);
		loadingView =				new LoadingView(model);
		loadingView2 =				new LoadingView2(model);
		marketDataView =			new MarketDataView(model);
		marketToolsView =			new MarketToolsView(model);
		pieMenuView =				new PieMenuView(model);
		popupView =					new PopupView(model);
		povView =					new PovView(model);
		qcmView =					new QcmView(model);
		searchToolView =			new SearchToolView(model);
		separatorView =				new VerticalSeparatorView(model);
		sceneSwitchView =			new SceneSwitchView(model);
		vendorLinkView = 			new VendorLinkView(model);
	}

	public event EventHandler<InputEventArgs> RaiseInputEvent;
	
	public event EventHandler<LogicEventArgs> RaiseLogicEvent;

	public bool stopParentInput(InputEventArgs.Type inputType, UnityEngine.Vector2 screenInputPosition)
	{
		return false;
	}
	
	public Rect getDrawRect()
	{
		return new Rect();
	}

	public void onUpdateView(MyModel model, MyView view)
	{
		
	}
	
	/// <summary>
	/// Queued changes are applied here and not in add or remove. Changing _components while update
	/// or updateView enumerates it would make the foreach throw. Removals run before additions, so
	/// a component removed and re-added in the same batch stays active.
	/// </summary>
	public void onUpdate(MyModel model)
	{
		if (_toRemove.Count > 0) 
		{
			foreach (IViewComponent vc in _toRemove) 
			{
				if (_components.Contains(vc)) _components.Remove(vc);
			}
			_toRemove.Clear();
		}
		if (_toAdd.Count > 0) 
		{
			foreach (IViewComponent vc in _toAdd) 
			{
				// Each addition goes to the front, and duplicates are skipped. add(A) then add(B)
				// in one batch gives [B, A, ...].
				if (!_components.Contains(vc)) _components.Insert(0, vc);
			}
			_toAdd.Clear();
		}
	}

	public void onGoToFullscreen(MyModel model, MyModel.Display.FullscreenRequest request)
	{
		
	}

	public void onGoToUnfullscreen(MyModel model, MyModel.Display.FullscreenRequest request)
	{
		
	}

	public void onFullscreenRequestComplete(MyModel model, MyModel.Display.FullscreenRequest request)
	{
		
	}
	
	public void requestUnfullscreen(IViewComponent component)
	{
		
	}
	
	/// <summary>
	/// Does not apply queued changes, so a newly added component is drawn only after the next
	/// update call.
	/// </summary>
	public void updateView(MyModel model, MyView view)
	{
		onUpdateView(model, view);
		
		if (_components.Count==0) return;
		
		foreach (IViewComponent component in _components) component.updateView(model, view);
	}
	
	public void update(MyModel model)
	{
		onUpdate(model);
		
		if (_components.Count==0) return;

		foreach (IViewComponent component in _components) component.update(model);
	}
	
	#region Event Management

    /// <summary>
    /// Copying the delegate to a local keeps the null check and the call on the same handler set.
    /// </summary>
    public void OnHandleLogicEvent(object sender, LogicEventArgs args)
	{
		EventHandler<LogicEventArgs> raiseEvent = RaiseLogicEvent;
		if (raiseEvent != null) raiseEvent(this, args);
	}

    public void OnHandleInputEvent(object sender, InputEventArgs args)
	{
		EventHandler<InputEventArgs> raiseEvent = RaiseInputEvent;
		if (raiseEvent != null) raiseEvent(this, args);
	}
	#endregion

	
	/// <summary>
	/// Add new GUI view to the GUIView.
	/// </summary>
	/// <param name="component">Component.</param>
	public void add(IViewComponent component)
	{
		_toAdd.Add(component);
	}
	
	public void remove(IViewComponent component)
	{
		_toRemove.Add(component);
	}
	
	/// <summary>
	/// Queues every current component for removal. Components queued with add in the same frame are
	/// inserted after the removals, so they remain active.
	/// </summary>
	public void removeAll()
	{
		foreach (IViewComponent component in _components) 
		{
			_toRemove.Add(component);
		}
	}
	
	/// <summary>
	/// Exposes the live list, which changes only when update applies the queues.
	/// </summary>
	public List<IViewComponent> components
	{
		get { return _components; }
	}
}
