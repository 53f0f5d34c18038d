/*
 * Carries one flag, allowModeOnlyU, stored in a serialized public field and exposed through a
 * property without extra logic.
 */
using UnityEngine;

public class Target : MonoBehaviour {
    #region members
    public bool _allowModeOnlyU;
    #endregion members

    #region accessor 
    public bool allowModeOnlyU
    {
        get
        {
            return _allowModeOnlyU;
        }

        set
        {
            _allowModeOnlyU = value;
        }
    }
    #endregion accessor

}
