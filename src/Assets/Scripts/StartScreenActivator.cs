/*
 * Shows an optional start texture on enable, then on tap cycles through _textureList on this
 * object's material, one texture every _timeBeforeChange seconds, looping or stopping after the
 * last according to _loopPlaying.
 */
using UnityEngine;

public class StartScreenActivator : Activator {
    #region member
    private float _timer;
    private bool _active;
    private int _currentItem;
    private int _itemCount;

    public float _timeBeforeChange;
    public bool _loopPlaying;
    public Texture _startTexture;
    public Texture[] _textureList;
    #endregion member

    #region accessor
    public override void onEnable() {
        _active = false;
        _timer = 0;
        _itemCount = _textureList.Length;
        _currentItem = 0;

        if(_startTexture)
            this.gameObject.renderer.material.mainTexture = _startTexture;
    }

    public override void onUpdate() {
        if(_active) {
            _timer += Time.deltaTime;
            if(_timer > _timeBeforeChange) {
                // Subtracting keeps the overshoot: with a 2 s interval and the timer at 2.1, the
                // next change comes 1.9 s later.
                _timer -= _timeBeforeChange;
                _currentItem++;
                if(_currentItem < _itemCount)
                    gameObject.renderer.material.mainTexture = _textureList[_currentItem];
                else if(_loopPlaying) {
                    _currentItem = 0;
                    gameObject.renderer.material.mainTexture = _textureList[_currentItem];
                }
                else {
                    // Stops with the last texture still shown and the index reset, so the next tap
                    // restarts from the first.
                    _active = false;
                    _currentItem = 0;
                }
            }
        }
    }

    public override void onGUI() {

    }

    public override void onTapActivate() {
        _active = true;
        gameObject.renderer.material.mainTexture = _textureList[_currentItem];
        _timer = 0;
    }
    #endregion accessor
}
