/**
 *  The state machine of the player: MyController picks the state of each frame with setState,
 *  and update switches to it at the next frame (or tells the state that its frame changed).
 */
public class StateManager
{
	public static IState stateCover;
	public static IState stateEmpty;
	public static IState stateLegend;
	public static IState stateRotate;
	public static IState stateImagePannel;
	public static IState stateImageLightboxGallery;
	public static IState stateVideoPlayer;
	public static IState stateEnv;

	private MyModel _model;
	private MyView _view;
	private IState _state;
	private IState _pendingState;
	private bool _frameChanged;

	public StateManager (MyModel model, MyView view)
	{
		_model = model;
		_view = view;
		_state = null;
		_pendingState = null;

		stateCover = new StateCover (model, view);
		stateEmpty = new StateEmpty (model, view);
		stateLegend = new StateLegend (model, view);
		stateRotate = new StateRotate (model, view);
		stateImagePannel = new StateImagePannel (model, view);
		stateImageLightboxGallery = new StateImageLightboxGallery (model, view);
		stateVideoPlayer = new StateVideoPlayer (model, view);
		stateEnv = new StateEnvironnement (model, view);
	}

	public void setState (IState state)
	{
		_pendingState = state;
		_frameChanged = true;
	}

	public void update ()
	{
		if (_pendingState == _state) {
			// a new frame in the same state
			if (_frameChanged && _state != null) {
				_state.onFrameChange (_model, _view);
			}
			_frameChanged = false;
			return;
		}
		_frameChanged = false;

		if (_state != null) {
			_state.exit (_model, _view);
		}

		_state = _pendingState;

		if (_state != null) {
			_state.enter (_model, _view);
		}
	}

	public IState state
	{
		get { return _state; }
	}

	public IState pendingState
	{
		get { return _pendingState; }
	}
}
