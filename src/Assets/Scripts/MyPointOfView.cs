/*
 * Inspector-editable description of a viewpoint: its kind, an index, whether X and Y rotation are
 * enabled, and a target position and rotation. Each public field is mirrored by a property that
 * reads and writes it with no checks.
 */
using UnityEngine;

public class MyPointOfView : MonoBehaviour {
    #region EnumDefinition
    public enum Type
    {
        /// <summary>
        /// First member, so it is the value of _type when nothing is assigned.
        /// </summary>
        NotDefinied,        
        Start,
        Fixe
    }

    #endregion enumDefinition

    #region members
    /// <summary>
    /// Public fields are serialized by Unity; the properties below are plain wrappers over them.
    /// </summary>
    public MyPointOfView.Type _type;
    public int _index;
    public bool _activateXRotation;
    public bool _activateYRotation;

    public Vector3 _targetPosition;
    public Vector3 _targetRotation;
    #endregion members

    #region accessor
    public MyPointOfView.Type type
    {
        get
        {
            return _type;
        }
        set
        {
            _type = value;
        }
    }

    public int index
    {
        get
        {
            return _index;
        }
        set
        {
            _index = value;
        }
    }

    public bool activateXRotation
    {
        get
        {
            return _activateXRotation;
        }
        set
        {
            _activateXRotation = value;
        }
    }

    public bool activateYRotation
    {
        get
        {
            return _activateYRotation;
        }
        set
        {
            _activateYRotation = value;
        }
    }

    public Vector3 targetPosition {
        get {
            return _targetPosition;
        }
        set {
            _targetPosition = value;
		}
    }

    public Vector3 targetRotation {
        get {
            return _targetRotation;
        }
        set {
            _targetRotation = value;
        }
    }
    #endregion accessor
}
