/*
 * Declares the rotation modes and public accessors for a target's static, switchable and
 * auto-rotation settings.
 */
using UnityEngine;

public partial class MyModel{

        public partial class Scene{

		public partial class TargetManager {
                        /// <summary>
                        /// Values are stored as given. Setting rotationState does not change the
                        /// autoXRotation or autoYRotation flags, nor does setting the flags change
                        /// rotationState.
                        /// </summary>
                        public enum RotationState {Static, AutoXRotation, AutoYRotation, AutoXYRotation, ManualXRotation, ManualYRotation};

                        public bool isStatic {
                                get { return _isStatic; }
				set { _isStatic = value; }
			}
			public bool isSwitchable {
                                get { return _isSwitchable; }
				set { _isSwitchable = value; }
			}
                        public RotationState rotationState {
                                get { return _rotationState; }
                                set { _rotationState = value; }
                        }
                        public bool autoXRotation {
                                get { return _autoXRotation; }
                                set { _autoXRotation = value; }
                        }
                        /// <summary>
                        /// Auto-implemented, so it has its own storage, unlike autoYRotationSpeed,
                        /// which reads and writes _autoYRotationSpeed.
                        /// </summary>
                        public float autoXRotationSpeed {
                                get; set;
                        }
                        public bool autoYRotation {
                                get { return _autoYRotation; }
                                set { _autoYRotation = value; }
                        }
                        public float autoYRotationSpeed {
                                get { return _autoYRotationSpeed; }
                                set { _autoYRotationSpeed = value; }
                        }
		}

        }
}
