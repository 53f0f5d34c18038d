/*
 * Keeps a list of Animation components gathered with push and drives them together: play at a
 * shared speed, pause, resume and stop. Pausing sets every AnimationState's speed to 0 instead of
 * stopping, so playback time is kept, and resuming writes the stored _animSpeed back. The
 * _animationOnPause flag decides whether playAnimation only resumes or also starts clips that are
 * not playing.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class MyModel{

	public partial class Scene{

		public class AnimationManager {

                        private float _animSpeed;
			private bool  _animationOnPause;
			private List<Animation> _listAnimation;

			public AnimationManager() {
                                _animSpeed = 1f;
				_animationOnPause = false;
				_listAnimation = new List<Animation>();
			}

			public bool containsAnimation() {
				return _listAnimation.Count > 0;
			}
			/// <summary>
			/// Checks gObj and its direct children, not the pushed list. gObj's own Animation
			/// counts even when disabled, but a child's counts only when enabled.
			/// </summary>
			public bool containsAnimation(GameObject gObj) {
				if (gObj.animation) return true;
				foreach (Transform child in gObj.transform) {
					if (child.gameObject.animation && child.gameObject.animation.enabled) return true;
				}
				return false;
			}
			public bool isAnimationPlaying() {
				foreach (Animation anAnim in _listAnimation) {
					if (anAnim.isPlaying) return true;
				}
				return false;
			}
			public bool isAnimationOnPause() {
				return _animationOnPause;
			}
			/// <summary>
			/// When paused, this only resumes at the new speed and returns. Otherwise every state
			/// gets the new speed and each stopped clip is started. For a negative speed, each
			/// state's time is first set to the default clip's length so it plays backwards from
			/// the end; speed -1 with a 3 s clip starts at 3 s and runs towards 0.
			/// </summary>
			public void playAnimation(float speed) {
                                _animSpeed = speed;
				if (_animationOnPause) {
                                        unpauseAnimation();
					_animationOnPause = false;
					return;
				}
                                unpauseAnimation();
				foreach (Animation anAnim in _listAnimation) {
					if (!anAnim.isPlaying) {
                                                if (_animSpeed < 0) {
                                                        foreach (AnimationState aniState in anAnim) {
                                                                if (anAnim.clip) aniState.time = anAnim.clip.length;
                                                        }
                                                }
                                                anAnim.Play();
					}
					else {
                                                unpauseAnimation(anAnim);
					}
				}
			}
                        private void pauseAnimation(Animation animation) {
                                foreach (AnimationState aniState in animation) {
                                        aniState.speed = 0f;
                                }
                        }
                        private void unpauseAnimation(Animation animation) {
                                foreach (AnimationState aniState in animation) {
                                        aniState.speed = _animSpeed;
                                }
                        }
			public void pauseAnimation() {
				foreach (Animation anAnim in _listAnimation) {
                                        pauseAnimation(anAnim);
				}
				_animationOnPause = true;
			}
			public void unpauseAnimation() {
				foreach (Animation anAnim in _listAnimation) {
                                        unpauseAnimation(anAnim);
				}
				_animationOnPause = false;
			}
			public void stopAnimation() {
				foreach (Animation anAnim in _listAnimation) {
					anAnim.Stop();
				}
			}
			public void push (Animation anim) {
				_listAnimation.Add(anim);
			}
			public void push (GameObject gObj) {
				push(gObj, true);
			}
			/// <summary>
			/// Only one level of children is scanned whatever the flag's name says, and nothing
			/// stops the same Animation from being pushed twice.
			/// </summary>
			public void push (GameObject gObj, bool childRecursive) {
				if (gObj.animation) push(gObj.animation);
				if (childRecursive) {
					foreach (Transform child in gObj.transform) {
						if (child.animation) push(child.animation);
					}
				}
			}
			/// <summary>
			/// Keeps _animSpeed, so the next resume uses the last speed given.
			/// </summary>
			public void reset() {
				_animationOnPause = false;
				_listAnimation.Clear();
			}

                        public float animSpeed { get { return _animSpeed; } }

		}

	}

}
