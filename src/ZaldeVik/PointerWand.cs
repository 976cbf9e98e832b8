using UnityEngine;

namespace ZaldeVik
{
/// <summary>
/// A wand that points: m_PointedObject is the collider that a ray from the wand along its
/// forward meets, or null.
/// </summary>
public class PointerWand : ZaldeVikWand
{
    public Collider m_PointedObject = null;

    protected override void Update()
    {
        base.Update();

        RaycastHit hit;
        if (Physics.Raycast(transform.position, transform.forward, out hit))
        {
            m_PointedObject = hit.collider;
        }
        else
        {
            m_PointedObject = null;
        }
    }
}
}
