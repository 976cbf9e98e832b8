using UnityEngine;

/// <summary>
/// Something the wand can point at and select. Selector sends the hover, over, exit and release
/// calls; subclasses give them their look.
/// </summary>
public abstract class ATCSelectable : MonoBehaviour
{
    // Materials during hover interactions
    public Material hoverMaterial;
    public Material defaultMaterial;

    public abstract void OnHover();

    public abstract void OnExit();

    public abstract void OnButtonRelease();

    /// <summary>
    /// Sent on every frame the pointed object stays the same; does nothing unless overridden.
    /// </summary>
    public virtual void OnOver()
    {
    }
}
