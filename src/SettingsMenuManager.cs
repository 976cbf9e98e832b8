/*
 * Turns the menu about its y axis between 0 and 180 degrees each time ToggleVisibility is called,
 * while x stays at 90. Update eases the Euler angles toward that target every frame.
 */
using UnityEngine;

public class SettingsMenuManager : MonoBehaviour
{
    // Transform positions
    private Transform showTransform;
    private Transform hideTransform;
    private Transform nextTransform;
    float speed = 2.0f;
    /// <summary>
    /// The menu counts as shown at start, so the first toggle turns it to 180.
    /// </summary>
    bool inScene = true;
    bool moveMenu;
    Vector3 currRotation;

    // Start is called before the first frame update
    void Start()
    {
        currRotation = new Vector3(90, 0, 0);
    }

    // Update is called once per frame
    void Update()
    {
        if (moveMenu)
        {
            // Each frame closes speed times deltaTime of the remaining angle, so the turn slows as
            // it nears the target.
            transform.eulerAngles = Vector3.Lerp(transform.eulerAngles, currRotation, speed * Time.deltaTime);
        }
    }

    void OnShow()
    {
        currRotation.y = 0;
        moveMenu = true;
    }

    void OnHide()
    {
        currRotation.y = 180;
        moveMenu = true;
    }

    public void ToggleVisibility()
    {
        if (inScene)
        {
            OnHide();
            inScene = false;
        }
        else
        {
            OnShow();
            inScene = true;
        }
    }
}
