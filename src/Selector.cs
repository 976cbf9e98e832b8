using UnityEngine;
using ZaldeVik;

public class Selector : MonoBehaviour
{
    private string m_Tag = "Selectable";
    private PointerWand       m_Wand;
    private Collider          m_CurrentPointedObject;
    private Collider          m_PreviousPointedObject;

    public delegate void ExitFocus();
    public static event ExitFocus OnExitFocus;

    void Awake()
    {
        if (m_Wand == null)
        {
            m_Wand = GetComponent<PointerWand>();
        }
    }

    // Update is called once per frame
    void Update ()
    {
        if (m_Wand == null)
        {
            return;
        }

        // New item currently being pointed at
        m_CurrentPointedObject = m_Wand.m_PointedObject;
        // Exit and hover fire once, on the frame the pointed object changes. OnOver fires on every
        // other frame.
        if (m_PreviousPointedObject != m_CurrentPointedObject)
        {
            // Exit the previous item
            if (m_PreviousPointedObject != null)
            {
                // Exit is sent even when the previous object lacks the "Selectable" tag, as long
                // as it has an ATCSelectable.
                ATCSelectable atcS = m_PreviousPointedObject.GetComponent<ATCSelectable>();
                if (atcS != null)
                {
                    atcS.OnExit();
                }
            }

            // Hover over the new item 
            if (m_CurrentPointedObject != null && m_Tag != "" && m_CurrentPointedObject.CompareTag(m_Tag))
            {
                ATCSelectable atcS = m_CurrentPointedObject.GetComponent<ATCSelectable>();
                if (atcS != null)
                {
                    atcS.OnHover();
                }
            }
        }
        else
        {
            // Still looking at the previous object
            if (m_PreviousPointedObject != null)
            {
                ATCSelectable atcS = m_PreviousPointedObject.GetComponent<ATCSelectable>();
                if (atcS != null)
                {
                    atcS.OnOver();
                }
            }
        }

        // Select the currently pointed to item with the wand
        if (m_Wand.GetTriggerDigital(0.5f))
        {
            // There is something being selected
            if (m_CurrentPointedObject != null)
            {
                // Object is selectable, activate it
                if (m_Tag != "" && m_Wand.m_PointedObject.CompareTag(m_Tag))
                {
                    ATCSelectable atcS = m_CurrentPointedObject.GetComponent<ATCSelectable>();
                    if (atcS != null)
                    {
                        atcS.OnButtonRelease();
                    }
                }
                else
                {
                    // Object is not selectable, exit focus from every other panel
                    if (OnExitFocus != null)
                    {
                        OnExitFocus();
                    }
                }
            }
            else
            {
                // An invalid object is being selected, exit focus from every other panel
                if (OnExitFocus != null)
                {
                    OnExitFocus();
                }
            }
        }

        // Keep track of this object as previously pointed too
        m_PreviousPointedObject = m_CurrentPointedObject;
    }
}
