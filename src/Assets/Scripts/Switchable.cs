/*
 * Plain data component giving an object an index and a label.
 */
using UnityEngine;

public class Switchable : MonoBehaviour {
    #region members
    public int index;
    public string label;
    #endregion members
}
