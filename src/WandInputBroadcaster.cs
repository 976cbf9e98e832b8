using UnityEngine;
using ZaldeVik;

// The wand's counterpart of TestInputBroadcaster, on the same object as the wand.
public class WandInputBroadcaster : MonoBehaviour
{
    // when joystick input occurs
    public delegate void WandJoystickInput(Vector2 joystickInput);
    public static event WandJoystickInput OnJoystickInput;

    public delegate void WandInputEvent();
    public static event WandInputEvent OnButton1;
    public static event WandInputEvent OnButton2;

    private ZaldeVikWand m_Wand;

    void Awake()
    {
        m_Wand = GetComponent<ZaldeVikWand>();
    }

    void Update()
    {
        if (m_Wand == null)
        {
            return;
        }

        // Sent on every frame the stick is off centre
        if (m_Wand.m_Stick.x != 0 || m_Wand.m_Stick.y != 0)
        {
            OnJoystickInput?.Invoke(m_Wand.m_Stick);
        }

        // Buttons fire once, on the frame they go down
        if (m_Wand.GetButtonDown(1))
        {
            OnButton1?.Invoke();
        }
        if (m_Wand.GetButtonDown(2))
        {
            OnButton2?.Invoke();
        }
    }
}
