/*
 * Looks up a named layer index and sets the layer of a single GameObject, not its children.
 */
using UnityEngine;

public class MyLayer {

    public static int IgnoreLight = LayerMask.NameToLayer("Ignore light");

	public static void applyLayer(int layer, GameObject gObj)
    {
        if (gObj.layer != layer)
        {
            gObj.layer = layer;
        }
    }
}
