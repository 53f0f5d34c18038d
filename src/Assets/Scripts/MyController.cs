/*
 * Drives the manual viewer as a Unity component. Start builds the model, runs init to load the
 * skin, content, language and saved settings, then builds the view. Only if content loaded does it
 * create the state manager, wire input and logic events, build the pie menu and show the first
 * frame. After that, Update and OnGUI forward each frame to the current state and to the model and
 * view. Frame changes go through initFrame, which picks a state and starts the processLoadFrame
 * coroutine. Fullscreen changes go through tween callbacks and toggle handlers that share the
 * display's fullscreen flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HTMLEngine;

public class MyController : MonoBehaviour {
    private GUIStyle _chapterStyle;
    private Texture2D _chapterStyleTexture;
    /// <summary>
    /// Language last applied to Internationalisation and the pie menu; Update compares it with the
    /// model's language to detect a change.
    /// </summary>
    public string _currentLang;
    /// <summary>
    /// Prefab loaded in Start; TweenDisplayAdd clones it once per fullscreen request.
    /// </summary>
    private Object _tweenDisplayObject;
    MyView _view;
    MyModel _model;
    StateManager _stateManager;

    void Start () {
        // The model is built before init and the view after it, because init fills the model's
        // display skin and content the view is built from.
        _model = new MyModel (this);
        init ();
        _view = new MyView(_model);
        // When content failed to load, no state manager or event handlers exist, so Update and
        // OnGUI skip every state call but still update the pie menu, view and scene.
        if (_model.m3dp.m3dp != null) {
            // The prefab must be loaded before initTweenArray, which clones it for each fullscreen
            // request.
            _tweenDisplayObject = _model.loadPrefab("TweenDisplaySynchronizer");
            initTweenArray();

            _stateManager = new StateManager(_model, _view);

            _view.RaiseInputEvent += onHandleInputEvent;
            _view.RaiseLogicEvent += onHandleLogicEvent;

            // The view's own logic handler is subscribed to the search tool before that view is
            // added.
            _view.add(_view.vendorLinkView);
            ((SearchToolView)_view.searchToolView).RaiseLogicEvent += _view.OnHandleLogicEvent;
            _view.add(_view.searchToolView);

            buildMainPieMenu();
            // Called after buildMainPieMenu because initFrame ends by updating the main pie menu
            // with the pending state.
            initFrame();
            Debug.Log("Running now.");
        }

        _chapterStyle = new GUIStyle();
    }


    private void init() {
        Debug.Log("Initialisation started.");

        _model.param.display.screenHeight = Screen.height;
        _model.param.display.screenWidth = Screen.width;
        // Display parameters are filled before display.init reads them inside the content branch
        // below.
        _model.param.display.buttonPerLine = 3;

        //load skin
        if (Screen.width <= 1536 ) {
            // Widths up to 1536 pick a skin by aspect ratio, wider screens always get the HD skin.
            // Example: 1280x720 has aspect 1.78 and gets the 16_9 skin, 1280x800 has 1.6 and gets
            // 16_10, 1024x768 has 1.33 and gets the default, and 1920x1080 gets HD.
            if (Camera.main.aspect >= 1.7) {
                _model.display.mainGUISkin = _model.loadGUISkin ("defaultSkin_16_9");
            }
            else if (Camera.main.aspect >= 1.6) {
                _model.display.mainGUISkin = _model.loadGUISkin ("defaultSkin_16_10");
            }
            else {
                _model.display.mainGUISkin = _model.loadGUISkin ("defaultSkin");
            }
        }
        else {
            _model.display.mainGUISkin = _model.loadGUISkin ("defaultSkin_HD");
        }

        Debug.Log("skin: " + _model.display.mainGUISkin.name);

        // Default camera rects; they are replaced by the display's rects only when the manual
        // loads.
        _model.param.scene.mainCameraRect = new Rect (0.0f, 0.0f, 1.0f, 1.0f);
        _model.param.scene.camera2Rect = new Rect (0.6f, 0.0f, 0.4f, 1.0f);
        _model.param.xmlPath = "Manual/manual";

        // Everything that depends on the loaded manual runs only when init succeeds; otherwise
        // m3dp.m3dp stays null and Start skips wiring the controller.
        if(_model.m3dp.init(_model.param.xmlPath)) {
            //load current language
            _model.param.lang = _model.m3dp.m3dp.defaultLanguage;

            //load history
            _model.param.display.useHistory = _model.m3dp.m3dp.config.useHistory;
            _model.param.display.coverItemCount = _model.m3dp.m3dp.coverFrames.Count;

            _model.display.init(_model.param.display, _model.m3dp.m3dp.type);
            // The scene gets its camera rects from the display, so display.init must run before
            // scene.init.
            _model.param.scene.mainCameraRect = _model.display.cameraRect;

            _model.param.scene.camera2Rect = _model.display.camera2Rect;
            _model.scene.init(_model.param.scene, _model);

            _model.legend.init(_model);

            Internationalisation.load("XML/internationalisation");
            Internationalisation.setLanguage(_model.param.lang);
            // Recorded here so the first Update does not see a language change and reload the
            // frame text.
            _currentLang = _model.param.lang;

            Highlighting.Init();
            _model.search.Init();

            Debug.Log("Initialisation success.");
        }

        Debug.Log("Initialisation done.");
        
        Debug.Log("Loading settings started.");   
        if (!_model.settings.exists()) {
            // First run: rotate and zoom speeds start at a third of their defaults. Example: a
            // rotate speed of (30, 30, 0) becomes (9.9, 9.9, 0).
            _model.param.scene.rotateSpeed = new Vector3(_model.param.scene.rotateSpeed.x * 0.33f, _model.param.scene.rotateSpeed.y * 0.33f, _model.param.scene.rotateSpeed.z * 0.33f);
            _model.param.scene.zoomSpeed = _model.param.scene.defaultZoomSpeed * 0.33f;

            // The reduced speeds are written only when settings creation returns 0; otherwise they
            // apply to this session alone.
            if(_model.settings.create() == 0) {
                _model.settings.persist(MyModel.Param.Scene.rotateSetting, _model.param.scene.rotateSpeed);
                _model.settings.persist(MyModel.Param.Scene.zoomSetting, _model.param.scene.zoomSpeed);
                _model.settings.flush();
            }
        }
        else if (_model.settings.load() != 0) {
            Debug.LogWarning("Settings loading failed.");
        }
        else {
            //load app settings as rotate speed from ui
            _model.param.scene.rotateSpeed = _model.settings.findVector3(MyModel.Param.Scene.rotateSetting);
            _model.param.scene.zoomSpeed = _model.settings.findFloat(MyModel.Param.Scene.zoomSetting);
        }

        Debug.Log("Loading settings done.");
    }


    public void initFrame() {
        // Questions and triggers from the previous frame are cleared before the new frame is
        // examined.
        _model.qcm.clear();
        _model.trigger.clear();

        M3DP.Frame frame = _model.m3dp.getCurrentFrame();

        // With no current frame nothing else runs, so the state, pie menu and alert stay as they
        // were.
        if (frame == null) { return; }

        // A frame with questions starts a quiz only if the quiz was not already loaded from it;
        // the frame shown is then the quiz's current content, not the frame itself.
        if (frame.questions.Count > 0 && !_model.qcm.loadedFrom(frame)) {
            _model.qcm.loadQcm(frame);
            frame = _model.qcm.currentContent;

            if (frame == null) { return; }

            _view.dynamicPannel.add(_view.qcmView);
        }
        else {
            _view.dynamicPannel.remove(_view.qcmView);
        }

        // The state is set before loading starts so processLoadFrame can call onFrameLoaded on the
        // new state.
        applyCurrentState(frame);
        // Loading runs as a coroutine, so the steps below run before the scene has finished
        // loading.
        loadFrame(frame);

        if (_model.m3dp.frameHistory.Count > 0) {
            // History is saved as the joined history string, a colon, then the current frame id,
            // and flushed right away.
            _model.settings.persist(MyModel.M3DP.historyKey, ArrayHelper.buildString(_model.m3dp.frameHistory) + ":"+ _model.m3dp.getCurrentFrame().id.ToString());
            _model.settings.flush();
        }

        // The pie menu is built from the pending state, since setState may not yet have made it
        // current.
        _model.pieMenu.main.updateContent(_stateManager.pendingState);
        _model.alert.close();
    }


    void buildMainPieMenu() {
        LanguagePieMenuItem pieMenuItemLg = new LanguagePieMenuItem();
        AudioPieMenuItem pieMenuItemAudio = new AudioPieMenuItem();
        CustomPresetPieMenuItem pieMenuItemCustomPreset = new CustomPresetPieMenuItem();
        SettingsPieMenuItem pieMenuItemSettings = new SettingsPieMenuItem();

        // Persistent items are registered with no state.
        _model.pieMenu.main.registerItem(pieMenuItemLg, PieMenu.ItemType.Persistant, null, _model);
        _model.pieMenu.main.registerItem(pieMenuItemAudio, PieMenu.ItemType.Persistant, null, _model);
        _model.pieMenu.main.registerItem(pieMenuItemSettings, PieMenu.ItemType.Persistant, null, _model);

        //register standard state to the auto change context
        _model.pieMenu.main.registerItem(pieMenuItemCustomPreset, PieMenu.ItemType.Additionnal, StateManager.stateLegend, _model);
        // The same preset item is registered for both the legend and rotate states, so it shows in
        // either.
        _model.pieMenu.main.registerItem(pieMenuItemCustomPreset, PieMenu.ItemType.Additionnal, StateManager.stateRotate, _model);
    }


    void Update ()
    {
        if (_stateManager != null) {
            // The state manager is updated first so the state that runs onUpdate below is the one
            // it just settled on.
            _stateManager.update();

            if (_stateManager.state != null) {
                _stateManager.state.onUpdate(_model, _view);
            }

            // Example: the language item sets the model's language to a new value; on the next
            // Update the texts, pie menu and frame text are reloaded once, then _currentLang
            // matches again.
            if(_currentLang != _model.param.lang) {
                Internationalisation.setLanguage(_model.param.lang);
                _model.pieMenu.setLanguage(_model.param.lang);
                _model.scene.reloadFrameText(_model, _view);

                if (_stateManager.state != null) {
                    _stateManager.state.onLanguageChange(_model, _view);
                }

                _currentLang = _model.param.lang;
            }
        }

        _model.pieMenu.update(_model);
        _view.update(_model);
        _model.scene.update();
    }


    void OnGUI()
    {
        if (_model.display.mainGUISkin != null) {
            // GUI.skin applies only during the OnGUI call that sets it, so it is assigned on every
            // call.
            GUI.skin = _model.display.mainGUISkin;
        }

        _view.updateView(_model, _view);

        if (_stateManager != null && _stateManager.state != null)
        {
            _stateManager.state.onUpdateView(_model, _view);
        }

        //the trigger is below lazy gui in order to prevent conflict with trigger's buttons
        if (!_model.display.isComponentFullscreen(_view.marketDataView)) {
            _model.trigger.updateGUI(_model);
            _model.alert.updateGUI(_model);
        }
    }

    private void initTweenArray() {
        // One tween synchronizer object per fullscreen request, parented to this object and given
        // this game object and its request.
        foreach (MyModel.Display.FullscreenRequest request in _model.display.listFullscreenRequest) {
            GameObject tweenDisplayer = TweenDisplayAdd();
            TweenDisplaySynchronizer displayTween = tweenDisplayer.GetComponent<TweenDisplaySynchronizer>();
            displayTween.init(gameObject, request);
            
            // The synchronizer is set as the start, update and complete target in the request's
            // tween table.
            request.inHt["onstarttarget"] = tweenDisplayer;
            request.inHt["onupdatetarget"] = tweenDisplayer;
            request.inHt["oncompletetarget"] = tweenDisplayer;
        }
    }


    private GameObject TweenDisplayAdd() {
        GameObject newItem = (GameObject)Instantiate(_tweenDisplayObject);
        newItem.transform.parent = gameObject.transform;

        return newItem;
    }


    // hack: set the fullscreen of an item on start to prevent two or more components to be demanded to fullscreen to rendering after the current operation.
    public void onTweenDisplayStart(MyModel.Display.FullscreenRequest request) {
        // Captures the market data view's fullscreen flag before the change; the comparison below
        // is true only when this request changed it.
        bool wasTextFullscreen = _model.display.isComponentFullscreen(_view.marketDataView);

        if (request.mode == MyModel.Display.FullscreenRequest.Mode.In) {
            _model.display.setIsComponentFullscreen(request.component, true);
        }

        // Example: false before and true after gives !(false == true), so the frame text is taken
        // out of fullscreen.
        wasTextFullscreen = !(wasTextFullscreen == _model.display.isComponentFullscreen(_view.marketDataView));
        //only toggle on change
        if (wasTextFullscreen) {
            _model.scene.setFrameTextIsFullscreen(false);
        }
    }


    public void onTweenDisplayUpdate(Rect newRect, MyModel.Display.FullscreenRequest request) {
        // The tweened rect is stored on the request before any component reads it.
        request.current = newRect;

        // Requests holding a list use their own update callback; a request in mode None only
        // stores the rect.
        if (request.containsList()) {
            request.onUpdateList(request);
        }
        else if (request.mode == MyModel.Display.FullscreenRequest.Mode.In) {
            request.component.onGoToFullscreen(_model, request);
        }
        else if (request.mode == MyModel.Display.FullscreenRequest.Mode.Out) {
            request.component.onGoToUnfullscreen(_model, request);
        }
    }


    public void onTweenDisplayComplete(MyModel.Display.FullscreenRequest request) {
        // Mirrors onTweenDisplayStart: entering is flagged when the tween starts, leaving only
        // once it completes, so the component keeps its fullscreen flag during the exit animation.
        bool wasTextFullscreen = _model.display.isComponentFullscreen(_view.marketDataView);

        //unset go-to dimension requester when the animation is complete
        if (request.mode == MyModel.Display.FullscreenRequest.Mode.Out) {
            _model.display.setIsComponentFullscreen(request.component, false);
        }

        wasTextFullscreen = !(wasTextFullscreen == _model.display.isComponentFullscreen(_view.marketDataView));

        //only toggle on change
        if (wasTextFullscreen) {
            // When the change turned the market data view's flag off, the frame text goes back to
            // fullscreen.
            _model.scene.setFrameTextIsFullscreen(true);
        }

        // Notify the request component fullscreen the animation complete is done
        if (request.component != null) {
            request.component.onFullscreenRequestComplete(_model, request);
        }
    }

    private void onFullscreenMode(MyModel.Display.FullscreenRequest request) {
        // Jumps straight to the final rect with no tween, then does what the start and complete
        // callbacks would do.
        request.mode = MyModel.Display.FullscreenRequest.Mode.In;
        onTweenDisplayUpdate(request.inRect, request);

        bool wasTextFullscreen = _model.display.isComponentFullscreen(_view.marketDataView);
        _model.display.setIsComponentFullscreen(request.component, true);
        wasTextFullscreen = !(wasTextFullscreen == _model.display.isComponentFullscreen(_view.marketDataView));

        // hack: for the case there is no TweenDisplayComplete fired.
        if (wasTextFullscreen) {
            _model.scene.setFrameTextIsFullscreen(false);
        }

        if (request.component != null) {
            request.component.onFullscreenRequestComplete(_model, request);
        }
    }


    private void onUnfullscreenMode(MyModel.Display.FullscreenRequest request) {
        // Instant counterpart of onFullscreenMode: applies the out rect, clears the flag and
        // notifies the component.
        request.mode = MyModel.Display.FullscreenRequest.Mode.Out;
        onTweenDisplayUpdate(request.outRect, request);

        bool wasTextFullscreen = _model.display.isComponentFullscreen(_view.marketDataView);
        _model.display.setIsComponentFullscreen(request.component, false);
        wasTextFullscreen = !(wasTextFullscreen == _model.display.isComponentFullscreen(_view.marketDataView));

        if (wasTextFullscreen) {
            _model.scene.setFrameTextIsFullscreen(true);
        }

        if (request.component != null) {
            request.component.onFullscreenRequestComplete(_model, request);
        }
    }

    /// <summary>
    /// Coroutine started by name from onHandleInputEvent, which passes the input args as its one
    /// argument.
    /// </summary>
    IEnumerator onToggleFullscreenMode(InputEventArgs args) {
        //give time to the logic input to be builded before we could drag the camera at time.
        yield return new WaitForSeconds(0.1f);

        // Only requests with no component or whose component sent the event are toggled. None or
        // Out goes to fullscreen and In goes back, so each toggle flips every matching request.
        foreach (MyModel.Display.FullscreenRequest request in _model.display.listFullscreenRequest) {
            if (request.component == null || request.component == args.senderComponent) {
                if (request.mode == MyModel.Display.FullscreenRequest.Mode.None || request.mode == MyModel.Display.FullscreenRequest.Mode.Out) {
                    onFullscreenMode(request);
                }
                else if (request.mode == MyModel.Display.FullscreenRequest.Mode.In) {
                    onUnfullscreenMode(request);
                }
            }
        }
    }

    void onHandleInputEvent(object sender, InputEventArgs args)
    {
        // All input is dropped while the model disallows input events.
        if (!_model.input.allowInputEventValue) return;
        switch (args.type)
        {
            // Fullscreen toggles are ignored while any pie menu is open.
            case InputEventArgs.Type.ToggleFullscreen:
                //we don't toggle fullscreen during pie
                if(!_model.pieMenu.oneIsOpen)
                    StartCoroutine("onToggleFullscreenMode", args);
                break;

            case InputEventArgs.Type.DragStart :
                // Input cases from here on, apart from the pie menu and text zoom ones, are
                // forwarded to the current state.
                _stateManager.state.onInputDragStart(args, _model, _view);
                break;

             case InputEventArgs.Type.DragMove :
                _stateManager.state.onInputDragMove(args, _model, _view);
                break;

             case InputEventArgs.Type.DragEnd :
                _stateManager.state.onInputDragEnd(args, _model, _view);
                break;

            // Right-button drags and two-finger drags both go to onInputDrag2Move.
            case InputEventArgs.Type.DragRightMove:
                _stateManager.state.onInputDrag2Move(args, _model, _view);
                break;

             case InputEventArgs.Type.Drag2Move :
                _stateManager.state.onInputDrag2Move(args, _model, _view);
                break;

            case InputEventArgs.Type.MouseLeftClick:
                _stateManager.state.onInputMouseLeftClick(args, _model, _view);
                break;

            case InputEventArgs.Type.MouseLeft2Click:
                _stateManager.state.onInputMouseLeft2Click(args, _model, _view);
                break;

            case InputEventArgs.Type.MouseRightClick:
                _stateManager.state.onInputMouseRightClick(args, _model, _view);
                break;

            case InputEventArgs.Type.MouseMiddleClick:
                // A middle click opens the main pie menu when none is open and closes pie menus
                // otherwise; the three-finger long press below does the same.
                if (!_model.pieMenu.oneIsOpen)
                {
                    _view.pieMenuView.setPieMenu(model.pieMenu.main);
                    _model.pieMenu.open("main", _view);
                }
                else
                {
                    model.pieMenu.close();
                }
            break;

            case InputEventArgs.Type.MouseLeftStay:
                _stateManager.state.onInputMouseLeftStationnary(args, _model, _view);
                break;

            case InputEventArgs.Type.ZoomIn:
                _stateManager.state.onInputZoomIn(args, _model, _view);
            break;

            case InputEventArgs.Type.ZoomOut:
                _stateManager.state.onInputZoomOut(args, _model, _view);
            break;
            case InputEventArgs.Type.LongPress:
                    _stateManager.state.onInputLongPress(args, _model, _view);
            break;
            case InputEventArgs.Type.LongPress3:
                if (!_model.pieMenu.oneIsOpen)
                {
                    _view.pieMenuView.setPieMenu(model.pieMenu.main);
                    _model.pieMenu.open("main", _view);
                }
                else
                {
                    model.pieMenu.close();
                }
          break;
          case InputEventArgs.Type.TextZoomIn:
                  // Text zoom applies only when the pointer is inside the middle data rect. Both
                  // text zoom cases add the same delta and clamp it to the available font sizes.
                  // Example: with 5 sizes the range is 0 to 4, so scale 3 plus delta 2 gives 4.
                  if (_model.display.dataMiddleRect.Contains(args.oPoint)) {
                        HtEngine.DefaultFontScale += (int)args.fDelta;
                        HtEngine.DefaultFontScale = Mathf.Clamp(HtEngine.DefaultFontScale, 0, (HtEngine.DefaultAvailableSizes - 1) * 1);
                        // Marking the HTML renderer changed makes it redraw at the new font scale.
                        _model.scene.textDisplayer.GetComponent<TextDisplayer>()._textRenderer.GetComponent<HtmlBehaviour>().changed = true;
                  }
          break;
          case InputEventArgs.Type.TextZoomOut:
            if (_model.display.dataMiddleRect.Contains(args.oPoint)) {
                HtEngine.DefaultFontScale += (int)args.fDelta;
                HtEngine.DefaultFontScale = Mathf.Clamp(HtEngine.DefaultFontScale, 0, (HtEngine.DefaultAvailableSizes - 1) * 1);
                _model.scene.textDisplayer.GetComponent<TextDisplayer>()._textRenderer.GetComponent<HtmlBehaviour>().changed = true;
            }
          break;
        }
    }

    void onHandleLogicEvent(object sender, LogicEventArgs args)
    {
        // Frame navigation is ignored while the main pie menu is open.
        if (_model.pieMenu.main.isOpen)
            return;

        switch (args.type)
        {
            case LogicEventArgs.Type.goBackFrame :
                _model.goBackFrame();
            break;
            case LogicEventArgs.Type.goNextFrame:
                _model.goNextFrame(args.frameId);
            break;

            // Other logic events return here and skip the view clearing and frame reload below.
            default :
                return;
        }

        // Runs before initFrame, so the counts it reads still belong to the frame being left.
        clearView();

        initFrame();
    }


    void clearView() {
        // Each dynamic panel is removed only when the old frame's data would have added it in
        // processLoadFrame.
        if (_model.qcm.questionCount > 0) {
            _view.dynamicPannel.remove(_view.answerPieMenuView);
        }

        if (_model.scene.action.count > 0) {
            _view.dynamicPannel.remove(_view.actionPieMenuView);
        }

        if (_model.scene.target.switchCount > 0) {
            _view.dynamicPannel.remove(_view.sceneSwitchView);
        }
    }


	/**
	 *  Determine the stateMachine state depending on the frame content
	 */
    void applyCurrentState(M3DP.Frame frame) {
        // Checks run in order and the first match wins: cover, rotate, legend, image without
        // video, video, environment, then this template type, else empty. Example: a frame with
        // both image and video content gets the video player state.
        if (frame.type == M3DP.Frame.Type.MainCover) {
            _stateManager.setState(StateManager.stateCover);
        }
        else if (frame.hasContentType(M3DP.Frame.Content.Type.Rotate)) {
            _stateManager.setState(StateManager.stateRotate);
        }
        else if (frame.hasContentType(M3DP.Frame.Content.Type.Legend)) {
            _stateManager.setState(StateManager.stateLegend);
        }
        else if (frame.hasContentType(M3DP.Frame.Content.Type.Image) && !frame.hasContentType(M3DP.Frame.Content.Type.Video)) {
            if (frame.imgRendererType == M3DP.Frame.ImageRendererType.DragableAndLightbox) {
                _stateManager.setState(StateManager.stateImageLightboxGallery);
            }
            else {
                _stateManager.setState(StateManager.stateImagePannel);
            }
        }
        else if (frame.hasContentType(M3DP.Frame.Content.Type.Video)) {
            _stateManager.setState(StateManager.stateVideoPlayer);
        }
        else if (frame.hasContentType(M3DP.Frame.Content.Type.Environnement)) {
            _stateManager.setState(StateManager.stateEnv);
        }
        else if(_model.m3dp.m3dp.type == M3DP.Type.ZallanexTemplate01) {
            _stateManager.setState(StateManager.stateImageLightboxGallery);
        }
        else {
            _stateManager.setState(StateManager.stateEmpty);
        }
    }


    public void loadFrame(M3DP.Frame frame)
    {
        // Returns at once; the frame loads over later frames in processLoadFrame.
        StartCoroutine(processLoadFrame(frame));
    }


    void applyBackgroundColor(M3DP.Frame frame) {
        // The camera background is set from the chapter id of the frame's parent cover; nothing
        // changes when there is no cover or the camera has no switcher.
        M3DP.Frame parentCover = _model.m3dp.m3dp.getParentCover(frame);
        CameraBackgroundColorSwitcher colorSwitcher = _model.scene.mainCamera.GetComponent<CameraBackgroundColorSwitcher>();

        if (parentCover != null && colorSwitcher) {
            colorSwitcher.applyColor(parentCover.chapterId);
        }
    }

    /// <summary>
    /// Loads one frame across several Unity frames: shows an optional loading view, waits for the
    /// scene loader, then sets up the legend, state and panels before taking the loading view away.
    /// </summary>
    System.Collections.IEnumerator processLoadFrame(M3DP.Frame frame)
    {   
        IViewComponent loadingView = null;

        // show loading while thes chapter changed and we're not coming from cover
        if (_model.m3dp.m3dp.type == M3DP.Type.ZallanexTemplate01 && frame.type != M3DP.Frame.Type.MainCover && _model.m3dp.getCurrentFrame().type != M3DP.Frame.Type.MainCover  ) {
            loadingView = _view.loadingView2;
            applyBackgroundColor(frame);
        }

        // Cleared before the scene load starts; the wait loop below ends when the scene sets it
        // again.
        _model.scene.loadingDone = false;

        if (loadingView != null) {
            _view.add(loadingView);
        }

        // The short wait lets the loading view be drawn before the heavy load begins.
        yield return new WaitForSeconds(0.1f);

        System.GC.Collect();

        StartCoroutine(_model.scene.loadFrame(frame, _model.param.lang));
        
        // Polled once per rendered frame until the scene loader reports it is done.
        while (!_model.scene.loadingDone)
        {
            yield return null;
        }

        // The legend is flagged active or inactive on every load, so a frame without legend
        // content turns it off.
        if (frame.hasContentType(M3DP.Frame.Content.Type.Legend)) {
            _model.loadLegend(frame, _view);
            _model.legend.isActive = true;
        }
        else {
            _model.legend.isActive = false;
        }

        if (_stateManager.state != null) {
            _stateManager.state.onFrameLoaded(_model, _view);

            // The answer pie menu wins over the action pie menu; they are never added together.
            if(_model.qcm.questionCount > 0) {
                ((AnswerPieMenuView)_view.answerPieMenuView).buildPieMenu(_model);
                _view.dynamicPannel.add(_view.answerPieMenuView);
            }
            else if (_model.scene.action.count > 0) {
                ((ActionPieMenuView)_view.actionPieMenuView).buildPieMenu(_model);
                _view.dynamicPannel.add(_view.actionPieMenuView);
            }

            if (_model.scene.target.switchCount > 0) {
                // Scene switches always start from their first target.
                _model.scene.target.switchToIndex(0);
                _view.dynamicPannel.add(_view.sceneSwitchView);
            }
        }

        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();

        // The loading view is removed only after the end of the frame following setup.
        yield return new WaitForEndOfFrame();

        if (loadingView != null) {
            _view.remove(loadingView);
        }
    }

    public void OnRequestNextQuestion() {
        // Tears down the current question's triggers, answer pie menu, scene and text before
        // moving the quiz forward.
        _model.trigger.clear();
        _model.pieMenu.close();
        _model.pieMenu.destroy("answer", _model);

        _model.scene.unloadScene();
        _model.scene.destroyFrameText(_model);

        _model.qcm.next();

        // While questions remain, the text is rendered and the new current content gets its state
        // and is loaded.
        if (!_model.qcm.finished()) {
            _model.scene.renderFrameText(_model, _view);

            if (_model.qcm.currentContent != null) {
                applyCurrentState(_model.qcm.currentContent);
                loadFrame(_model.qcm.currentContent);
            }
        }
        else {
            // When the quiz is finished, the score is shown as good answers over the question
            // count, for example "3 / 5", with go-next and restart choices.
            string message = Internationalisation.get("qcm.end.label") + Internationalisation.get("qcm.score.label") + _model.qcm.goodAnswerCount + " / " + _model.qcm.questionCount;
            _model.alert.display(message, false, Internationalisation.get("qcm.ask-go-next"), Internationalisation.get("qcm.ask-restart"));
            // The quiz handles the alert's answer through static Ok and Cancel events.
            MyModel.Alert.OnOk += _model.qcm.onAlertOk;
            MyModel.Alert.OnCancel += _model.qcm.onAlertCancel;
        }
    }

    /// <summary>
    /// Read-only access to the model for code outside this class.
    /// </summary>
    public MyModel model {
        get { return _model; }
    }

    /// <summary>
    /// Read-only access to the view for code outside this class.
    /// </summary>
    public MyView view {
        get { return _view; }
    }
}
