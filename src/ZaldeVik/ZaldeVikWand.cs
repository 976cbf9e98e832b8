using UnityEngine;

namespace ZaldeVik
{
/// <summary>
/// Reads the wand's controller state from the core once a frame: the buttons with their down
/// edges, the stick and the trigger.
/// </summary>
public class ZaldeVikWand : MonoBehaviour
{
    public uint m_Buttons = 0;
    public Vector2 m_Stick = Vector2.zero;
    public float m_Trigger = 0.0f;
    private uint m_PreviousButtons = 0;

    protected virtual void Update()
    {
        ZaldeVikCore core = GuaranteedSingletonComponent<ZaldeVikCore>.Instance;
        ZaldeVikControllerState state = core.m_WandState;

        m_PreviousButtons = m_Buttons;
        m_Buttons = state.m_buttons;
        m_Stick = new Vector2(state.m_rightThumbX, state.m_rightThumbY);
        m_Trigger = state.m_rightTrigger;
    }

    /// <summary>
    /// True on the frame that button (bit 1 &lt;&lt; button of m_buttons) goes down.
    /// </summary>
    public bool GetButtonDown(int button)
    {
        uint mask = 1u << button;
        return (m_Buttons & mask) != 0 && (m_PreviousButtons & mask) == 0;
    }

    public bool GetTriggerDigital(float threshold)
    {
        return m_Trigger >= threshold;
    }
}
}
