/*
 * Shows the current frame's videos as preview buttons; when one is tapped, it plays as a movie
 * texture with play, pause, stop and menu buttons. enter builds the video list from the frame's
 * video and image contents, paired by index, and subscribes handlers that exit removes.
 * onUpdateView draws previews while nothing is selected and draws controls otherwise. onUpdate
 * advances _playTime and stops at the movie's duration. An open pie menu pauses playback and hides
 * the GUI.
 */
using UnityEngine;
using System.Collections.Generic;

/*********************************************************************/
/* a simple movie player */

public class StateVideoPlayer : IState
{
	/// <summary>
	/// Added to the scene in initMovieTexture; shows the selected movie inside dynMiddleHDRect.
	/// </summary>
	private GUITexture	 			_guiTexture;
	/// <summary>
	/// Null until initMovieTexture adds it, which is why loadVideo and stopVideo test it first.
	/// </summary>
	private AudioSource				_audioSource;
	
	private Rect					_controlRect;
	private Rect					_stopRect;
	
	
	
	/// <summary>
	/// Seconds played, counted in onUpdate from Time.deltaTime rather than read from the movie; the
	/// stop button shows only above 0.001.
	/// </summary>
	private float					_playTime;
	private bool					_isPlaying;
	/// <summary>
	/// Null while previews show; set when a tapped preview loads, and cleared by the menu button, a
	/// frame change or exit.
	/// </summary>
	private VideoData				_videoSelection;
	
	/// <summary>
	/// Holds one entry per video content of the current frame, in content index order; its count
	/// sizes the rects from buildVideoRect.
	/// </summary>
	private List<VideoData>			_listVideoData;
	
	/* Constructor */
	public StateVideoPlayer(MyModel model, MyView view)
	{
		_controlRect = new Rect(0,				  model.display.dynMiddleHDRect.y + model.display.dynMiddleHDRect.height, model.display.videoControllerSizeRect.width, model.display.videoControllerSizeRect.height);
		_stopRect	 = new Rect(_controlRect.width, _controlRect.y, model.display.videoControllerSizeRect.width, model.display.videoControllerSizeRect.height);
		
		
		_playTime 	= 0.0f;
		_isPlaying 	= false;
		_audioSource= null;
		
		_videoSelection = null;
		_listVideoData = new List<VideoData>();
	}
	
	private string	SkinButtonPlay 	= "play-icon";
	private string	SkinButtonPause = "pause-icon";
	private string	SkinButtonStop 	= "stop-icon";
	private string	SkinButtonMenu 	= "menu-icon";
	
	/*********************************************************************/
	/* private */
	
	private bool initMovieTexture(MyModel model)
	{
	    // Adds a GUITexture to the scene; if that fails, no AudioSource is added and the caller
	    // builds no list.
	    if (!(_guiTexture = (GUITexture)model.scene.addComponent("GUITexture")))
	    {
	        Debug.LogWarning("No GUITexture available for " + this);
	        return false;
	    }

		Rect r = model.display.dynMiddleHDRect;
		
		float x = 0;
		float y = r.y;
		float width = r.width;
		float height = r.height - 2;
				
	
		_guiTexture.transform.localScale = Vector3.zero;
		_guiTexture.pixelInset = new Rect(x,y,width,height);
		
		
		_audioSource = (AudioSource)model.scene.addComponent("AudioSource");
		
		return  (_guiTexture && _audioSource);
	}

	
	/// <summary>
	/// Pairs each video with the image at the same position, so listPreviewContent must be at least
	/// as long as listVideoContent; the caller checks for equal counts.
	/// </summary>
	private void initMovie(List<M3DP.Frame.Content> listVideoContent, List<M3DP.Frame.Content> listPreviewContent, MyModel model, MyView view)
	{
		_listVideoData.Clear();
		
		if (!initMovieTexture(model))
		{
			return;
		}
		
		int index = 0;
		
		foreach(M3DP.Frame.Content videoContent in listVideoContent)
		{
			VideoData		video;
			M3DP.Frame.Content previewContent;

			video = new VideoData();
			previewContent = listPreviewContent[index];
			
			video.videoPath = videoContent.resource;
			video.preview = model.loadTexture(previewContent.resource);
			
			_listVideoData.Add(video);
			index++;
		}
		
		
		// generate video rects
		if (_listVideoData.Count > 0)
		{
			// Skipped for an empty list; previewGUI reads listVideoRect with the same index as the
			// list.
			model.display.buildVideoRect(_listVideoData.Count, view);
		}
		
	}
	
	private void reloadMovie(MyModel model, MyView view)
	{
		initMovie(model, view);
	}
	

	private void initMovie(MyModel model, MyView view)
	{
		M3DP.Frame f = model.m3dp.getCurrentFrame();
		// Cleared first so that a missing frame also leaves no previews.
		_listVideoData.Clear();
		
		if (f != null)
		{
			List<M3DP.Frame.Content> listVideoContent = f.getContentListOrderByIndex(M3DP.Frame.Content.Type.Video, model.param.lang);
			List<M3DP.Frame.Content> listPreviewContent = f.getContentListOrderByIndex(M3DP.Frame.Content.Type.Image, model.param.lang);

			// Unequal counts leave the list empty, so nothing is drawn, e.g. three videos and two
			// images.
			if (listVideoContent.Count != listPreviewContent.Count)
			{
				return;
			}

			initMovie(listVideoContent, listPreviewContent, model, view);		
		}
	}
	
	private void unloadVideoPreview(VideoData video, MyModel model)
	{
		if (video.preview)
		{
			Resources.UnloadAsset(video.preview);
			video.preview = null;
		}
	}
	
	/// <summary>
	/// Releases each movie and preview but keeps the entries; initMovie clears the list before
	/// refilling it.
	/// </summary>
	private void destroyMovies(MyModel model)
	{
		foreach (VideoData video in _listVideoData)
		{
			unloadVideo(video, model);
			unloadVideoPreview(video, model);
		}
	}
		
	
	/* Cycle Method */
	
	public void enter(MyModel model, MyView view)
	{
		model.scene.cameras.setRect(MyModel.Scene.CameraManager.Select.Main, model.display.cameraRect);
		
		initMovie(model, view);
		
		_playTime 	= 0.0f;
		_isPlaying 	= false;
		
		// Each subscription here is removed in exit; skipping that would add a second handler on
		// the next entry.
		view.dynamicPannel.RaiseInputEvent +=new System.EventHandler<InputEventArgs>(view.OnHandleInputEvent);
		FingerGestures.OnFingerTap += view.dynamicPannel.onFingerTapDetected;
		view.add(view.dynamicPannel);
		
		M3DP.Type type = model.m3dp.m3dp.type;
		
		// Only MarketUtil documents also show the market data view with its drag, pinch and
		// long-press gestures.
		switch(type)
		{
		case M3DP.Type.MarketUtil:
			
			view.add(view.marketDataView);
			FingerGestures.OnDragBegin += view.marketDataView.onDragBeginDetected;
			FingerGestures.OnDragMove += view.marketDataView.onDragMoveDetected;
			FingerGestures.OnDragEnd += view.marketDataView.onDragEndDetected;
			FingerGestures.OnPinchMove += view.marketDataView.onPinchMoveDetected;
			FingerGestures.OnTwoFingerLongPress += view.marketDataView.onTwoFingerLongPress;
			
			view.marketDataView.RaiseLogicEvent += new System.EventHandler<LogicEventArgs>(view.OnHandleLogicEvent);
			view.marketDataView.RaiseInputEvent += new System.EventHandler<InputEventArgs>(view.OnHandleInputEvent);
			
			break;
		}
		
	}
	
	public void onFrameLoaded(MyModel model, MyView view)
	{
		// nothing to do here
	}
	
	public void onFrameChange(MyModel model, MyView view)
	{
		// Releases the playing movie first, then the remaining entries, before rebuilding previews
		// for the new frame.
		if (_videoSelection != null)
		{
			stopVideo();
			unloadVideo(_videoSelection, model);
			_videoSelection = null;
		}
		destroyMovies(model);
		initMovie(model, view);
	}

	public void exit(MyModel model, MyView view)
	{
		if (_videoSelection != null)
		{
			_videoSelection.movie.Stop();
			unloadVideo(_videoSelection, model);
			_videoSelection = null;			
		}
		destroyMovies(model);
		
		// Removing a freshly made delegate works because delegates compare equal by target and
		// method.
		view.dynamicPannel.RaiseInputEvent -= new System.EventHandler<InputEventArgs>(view.OnHandleInputEvent);
		FingerGestures.OnFingerTap -= view.dynamicPannel.onFingerTapDetected;
		view.remove(view.dynamicPannel);
		
		M3DP.Type type = model.m3dp.m3dp.type;
		
		switch(type)
		{
		case M3DP.Type.MarketUtil:
			
			FingerGestures.OnDragBegin -= view.marketDataView.onDragBeginDetected;
			FingerGestures.OnDragMove -= view.marketDataView.onDragMoveDetected;
			FingerGestures.OnDragEnd -= view.marketDataView.onDragEndDetected;
			FingerGestures.OnPinchMove -= view.marketDataView.onPinchMoveDetected;
			FingerGestures.OnTwoFingerLongPress -= view.marketDataView.onTwoFingerLongPress;
			
			view.marketDataView.RaiseLogicEvent -= new System.EventHandler<LogicEventArgs>(view.OnHandleLogicEvent);
			view.marketDataView.RaiseInputEvent -= new System.EventHandler<InputEventArgs>(view.OnHandleInputEvent);
			
			view.remove(view.marketDataView);
			break;
		}
		
	}
	
	
	/*********************************************************************/
	/* Video Method */
	
	private void playVideo()
	{
		// Needs _videoSelection to be set; audio plays only when loadVideo stored a clip in the
		// entry.
		_videoSelection.movie.Play();
		
		if (_videoSelection.audioClip)
		{
			_audioSource.Play();
		}
		
		
		_isPlaying  = true;
	}
	
	private void pauseVideo()
	{
		_isPlaying = false;
		
		_videoSelection.movie.Pause();

		if (_videoSelection.audioClip)
		{
			_audioSource.Pause();
		}				
	}
	
	private void stopVideo()
	{
		// Zeroing _playTime also hides the stop button; _audioSource is tested because it may
		// still be null.
		_isPlaying  = false;
		_playTime = 0.0f;
		
		_videoSelection.movie.Stop();
		
		if (_videoSelection.audioClip && _audioSource)
		{
			_audioSource.Stop();
		}
	}
	
	/// <summary>
	/// Loads the entry's movie, routes its audio clip to the shared AudioSource and shows it on the
	/// GUITexture; returns false when the movie does not load.
	/// </summary>
	private bool loadVideo(VideoData video, MyModel model)
	{
		video.movie = model.loadMovieTexture(video.videoPath);
		
		//we should also be able to load audio but we'll keep it simple..
		
		if (video.movie)
		{
			// Audio is routed only when the movie has a clip and the AudioSource exists.
			if (video.movie.audioClip && _audioSource)
			{
				video.audioClip = video.movie.audioClip;							
				_audioSource.clip = video.audioClip;
			}
			
			if (_guiTexture)
			{
				_guiTexture.texture = video.movie;
			}
			
			return true;
		}
		
		return false;
	}
	
	private void unloadVideo(VideoData video, MyModel model)
	{
		if (video.movie)
		{
			Resources.UnloadAsset(video.movie);
			video.movie = null;
		}
				
		if (_guiTexture)
		{
			_guiTexture.texture = null;
		}
		
	}
	

	/*********************************************************************/
	/* UI */

	private void onPreviewGUI(VideoData video, Rect displayRect, MyModel model, MyView view)
	{
		// A tap plays the video only when no pie menu is open and the movie loads; otherwise the
		// previews stay up.
		if (GUI.Button(displayRect, video.preview))
		{
			if (!model.pieMenu.oneIsOpen)
			{
				if (loadVideo(video, model))
				{
					_videoSelection = video;
					playVideo();
				}
			}
		}
	}
	
	
	private void onSelectionGUI(MyModel model, MyView view)
	{
		float width = model.display.videoControllerSizeRect.width;
		float height = model.display.videoControllerSizeRect.height;
		
		// The menu button releases the movie and returns to previews; returning before BeginArea
		// leaves no area open.
		if (GUI.Button(model.display.homeButtonRect, string.Empty, GUI.skin.GetStyle(SkinButtonMenu)))
		{
			stopVideo();
			unloadVideo(_videoSelection, model);
			_videoSelection = null;
			
			return;
		}
				
		// videoControllerRect is placed relative to dynRect; each BeginArea below needs its
		// matching EndArea.
		GUILayout.BeginArea(model.display.dynRect);
		
		GUILayout.BeginArea(model.display.videoControllerRect);

		// Only one of play or pause is drawn, chosen by _isPlaying, and stop appears once
		// _playTime passes 0.001 seconds.
		GUILayout.BeginHorizontal();

		// play
		if (!_isPlaying && GUILayout.Button(string.Empty, GUI.skin.GetStyle(SkinButtonPlay), GUILayout.Width(width), GUILayout.Height(height)))
		{
			playVideo();
		}
		// pause
		else if (_isPlaying && GUILayout.Button(string.Empty, GUI.skin.GetStyle(SkinButtonPause), GUILayout.Width(width), GUILayout.Height(height)))
		{
			pauseVideo();
		}
		
		// stop
		if (_playTime > 0.001f && GUILayout.Button(string.Empty, GUI.skin.GetStyle(SkinButtonStop), GUILayout.Width(width), GUILayout.Height(height)))
		{
			stopVideo();
		}

		GUILayout.EndHorizontal();
		
		GUILayout.EndArea();
		
		GUILayout.EndArea();
		
		
	}
	
	
	public void onUpdate(MyModel model, MyView view)
	{
		// Time counts only while playing with no pie menu open; e.g. past a 30 second duration,
		// the movie stops and _playTime returns to 0.
		if (_isPlaying && !model.pieMenu.oneIsOpen)
		{
			_playTime += Time.deltaTime;
						
			if (_playTime > _videoSelection.movie.duration)
			{
				_isPlaying = false;
				_playTime = 0.0f;
				_videoSelection.movie.Stop();
			}
		}
		else if (_videoSelection != null && model.pieMenu.oneIsOpen)
		{
			_isPlaying = false;
			
			_videoSelection.movie.Pause();	

			if (_videoSelection.audioClip)
			{
				_audioSource.Pause();
			}
		}

	}

	
	private void previewGUI(MyModel model, MyView view)
	{
		int index = 0;
		
		foreach (VideoData video in _listVideoData)
		{
			// Needs listVideoRect to hold at least one rect per entry, as buildVideoRect sized it.
			onPreviewGUI(video, model.display.listVideoRect[index], model, view);
			index++;
		}
	}

	
	public void onUpdateView(MyModel model, MyView view)
	{
		// Draws nothing while the market data view is fullscreen or a pie menu is open.
		if (!model.display.isComponentFullscreen(view.marketDataView) && !model.pieMenu.oneIsOpen)
		{
			if (_videoSelection == null)
			{
				previewGUI(model, view);
			}
			else
			{
				onSelectionGUI(model, view);
			}
		}
	}
	
	
	
	// UI Event
	
	public void onLanguageChange(MyModel model, MyView view)
	{
		// Rebuilds the list from the contents in the new language.
		reloadMovie(model, view);
	}
	
	
	// logical Event (auto dispatch)
	
	public void onInputMouseLeftClick(InputEventArgs args, MyModel model, MyView view)
	{

	}
	/// <summary>
	/// These input handlers are empty, so this state ignores dispatched input events.
	/// </summary>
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
	
	public void onInputDragMove(InputEventArgs args, MyModel model, MyView view)
	{

	}
	
	public void onInputDragRightMove(InputEventArgs args, MyModel model, MyView view)
	{

	}
	
	public void onInputDragEnd(InputEventArgs args, MyModel model, MyView view)
	{

	}
	public void onInputDrag2Move(InputEventArgs args, MyModel model, MyView view)
	{

	}
	public void onInputZoomIn(InputEventArgs args, MyModel model, MyView view)
	{

	}
	public void onInputZoomOut(InputEventArgs args, MyModel model, MyView view)
	{

	}
	public void onInputRotation(InputEventArgs args, MyModel model, MyView view)
	{

	}
	public void onInputLongPress(InputEventArgs args, MyModel model, MyView view)
	{

	}
	public void onInputLongPress3(InputEventArgs args, MyModel model, MyView view)
	{

	}
}
