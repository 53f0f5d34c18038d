// Stand-in for HighlightableObject, the Highlighting System asset's per-object outline component.
using UnityEngine;

/// <summary>
/// Keeps whether its object is lit (nothing is rendered).
/// IsOn is a stand-in-only read-out.
/// </summary>
public class HighlightableObject : MonoBehaviour
{
    public bool IsOn { get; private set; }

    /// <summary>Lights the object constantly in the given colour.</summary>
    public void ConstantOn(Color color)
    {
        IsOn = true;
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
