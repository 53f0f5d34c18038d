// Stand-in for HighlightableObject, the Highlighting System asset's per-object outline component.
using UnityEngine;

/// <summary>
/// Keeps whether its object is lit and in which colour (nothing is rendered).
/// IsOn and LitColor are stand-in-only read-outs.
/// </summary>
public class HighlightableObject : MonoBehaviour
{
    public bool IsOn { get; private set; }
    public Color LitColor { get; private set; }

    /// <summary>Lights the object constantly in the given colour.</summary>
    public void ConstantOn(Color color)
    {
        IsOn = true;
        LitColor = color;
    }

    /// <summary>Turns every highlighting off and destroys this component.</summary>
    public void Die()
    {
        IsOn = false;
        Destroy(this);
    }

    /// <summary>Picks the renderer's materials up again after they were swapped (nothing to do here).</summary>
    public void ReinitMaterials()
    {
    }
}
