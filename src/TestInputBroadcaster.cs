/*
 * Reads the Tilt Five wand and the keyboard, mouse and Unity input axes once per frame and
 * republishes them as static events, so listeners subscribe to the class rather than to an
 * instance. The stick tilt and the Horizontal and Vertical axes are summed, clamped to length 1
 * and scaled by 0.3 before OnJoystickInput is raised. OnJoystickRelease fires on any frame where
 * the sum is zero. Button presses run through an else-if chain, so at most one of those events
 * fires per frame. The Zoom In and Zoom Out axes become single OnButton1 and OnButton2 presses.
 */
using UnityEngine;

public class TestInputBroadcaster : MonoBehaviour
{
    // when joystick input occurs
    public delegate void TestJoystickInput(Vector2 joystickInput);
    public static event TestJoystickInput OnJoystickInput;
    private Vector2 stick_analog;

    public delegate void TestInputEvent();
    public static event TestInputEvent OnHome;
    public static event TestInputEvent OnButton1;
    public static event TestInputEvent OnButton2;
    public static event TestInputEvent OnButtonA;
    public static event TestInputEvent OnButtonB;
    public static event TestInputEvent OnButtonX;
    public static event TestInputEvent OnButtonY;
    public static event TestInputEvent OnTrigger;
    public static event TestInputEvent OnRightShoulder;
    public static event TestInputEvent OnTriggerRelease;
    public static event TestInputEvent OnJoystickRelease;

    public delegate void TestFocus();
    public static event TestFocus ExitFocus;

    void Start()
    {
        // Expects an AudioSource on this object and starts it when the component starts.
        GetComponent<AudioSource>().Play();
    }

    // when button(s) input occurs
    float buttonAxisMonitor = 0;        // to filter out when Input sends 1 then 0
    void Update()
    {
        // Handle TiltFive controller stick
        stick_analog = Vector2.zero; // clear last time's value
        Vector2 analogVector;
        // The zeroed vector is replaced only when the wand reports a tilt, so without a wand only
        // the keyboard or joystick axes count.
        if (TiltFive.Input.TryGetStickTilt(out analogVector, TiltFive.ControllerIndex.One))
        {
            stick_analog = analogVector;
        }

        // Get wasd movements from keyboard or joystick axes
        stick_analog.x += Input.GetAxis("Horizontal");
        stick_analog.y += Input.GetAxis("Vertical");

        // Clamp magnitude from both input sources
        stick_analog = Vector2.ClampMagnitude(stick_analog, 1.0f);

        // Send the vector to our event
        if (stick_analog.x != 0 || stick_analog.y != 0)
        {
            // Example: full wand tilt right plus the right key gives (2, 0), which is clamped to
            // (1, 0) and sent as (0.3, 0).
            if (OnJoystickInput != null)
            {
                // Apply a slowdown factor on the vector
                OnJoystickInput(stick_analog * 0.3f);
            }
        }
        else
        {
            // Fire an event to indicate stopped
            if (OnJoystickRelease != null)
            {
                // Raised on every idle frame, not only on the first frame after movement stops.
                OnJoystickRelease();
            }
        }

        // Broadcast mouse down clicks
        if (Input.GetMouseButtonDown(0))
        {
            // Any left mouse press, over this object or not, raises ExitFocus.
            ExitFocus?.Invoke();
        }

        // The KeyCode here should be whatever your mode select button is.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            OnTrigger?.Invoke();
        }
        if (Input.GetKeyUp(KeyCode.Space))
        {
            OnTriggerRelease?.Invoke();
        }

        // The order sets priority: if Home and A go down on the same frame, only OnHome fires and
        // that A press is not reported.
        if ((TiltFive.Input.GetWandAvailability(TiltFive.ControllerIndex.One) &&
            TiltFive.Input.GetButtonDown(TiltFive.Input.WandButton.Logo, TiltFive.ControllerIndex.One)) ||
            Input.GetKeyDown(KeyCode.H))
        {
            OnHome?.Invoke();
        }
        else if ((TiltFive.Input.GetWandAvailability(TiltFive.ControllerIndex.One) &&
            TiltFive.Input.GetButtonDown(TiltFive.Input.WandButton.A, TiltFive.ControllerIndex.One)) ||
            Input.GetButtonDown("Submit"))
        {
            OnButtonA?.Invoke();
        }
        else if ((TiltFive.Input.GetWandAvailability(TiltFive.ControllerIndex.One) &&
            TiltFive.Input.GetButtonDown(TiltFive.Input.WandButton.B, TiltFive.ControllerIndex.One)) ||
            Input.GetButtonDown("Cancel"))
        {
            OnButtonB?.Invoke();
        }
        else if (Input.GetButtonDown("Right Shoulder"))
        {
            // Right Shoulder has no wand button here, only the input axis of that name.
            OnRightShoulder?.Invoke();
        }
        else if ((TiltFive.Input.GetWandAvailability(TiltFive.ControllerIndex.One) &&
            TiltFive.Input.GetButtonDown(TiltFive.Input.WandButton.X, TiltFive.ControllerIndex.One)) ||
            Input.GetKeyDown(KeyCode.X))
        {
            OnButtonX?.Invoke();
        }
        else if ((TiltFive.Input.GetWandAvailability(TiltFive.ControllerIndex.One) &&
            TiltFive.Input.GetButtonDown(TiltFive.Input.WandButton.Y, TiltFive.ControllerIndex.One)) ||
            Input.GetKeyDown(KeyCode.Y))
        {
            OnButtonY?.Invoke();
        }
        else if ((TiltFive.Input.GetWandAvailability(TiltFive.ControllerIndex.One) &&
            TiltFive.Input.GetButtonDown(TiltFive.Input.WandButton.One, TiltFive.ControllerIndex.One)) ||
            Input.GetKeyDown(KeyCode.Alpha1))
        {
            OnButton1?.Invoke();
        }
        else if ((TiltFive.Input.GetWandAvailability(TiltFive.ControllerIndex.One) &&
            TiltFive.Input.GetButtonDown(TiltFive.Input.WandButton.Two, TiltFive.ControllerIndex.One)) ||
            Input.GetKeyDown(KeyCode.Alpha2))
        {
            OnButton2?.Invoke();
        }

        // Handle the Tilt Five joystick buttons
        float zoomInTrigger = Input.GetAxis("Zoom In");
        float zoomOutTrigger = Input.GetAxis("Zoom Out");
        if (zoomInTrigger == 0 && zoomOutTrigger == 0)
        {
            // Releasing both triggers clears the monitor, so the next press fires again.
            buttonAxisMonitor = 0;
        }
        else
        {
            // A held trigger fires only once. Zoom In at 1 fires OnButton1 and stores 1, which
            // blocks both branches until both axes return to 0.
            if (zoomInTrigger != 0 && buttonAxisMonitor == 0)
            {
                OnButton1?.Invoke();
                buttonAxisMonitor = zoomInTrigger;
            }
            else if (zoomOutTrigger != 0 && buttonAxisMonitor == 0)
            {
                OnButton2?.Invoke();
                buttonAxisMonitor = zoomOutTrigger;
            }
        }
    }

    void OnMouseDown()
    {
        // Unity calls this when the mouse goes down over this object's collider, giving a pointer
        // route to OnTrigger alongside Space.
        OnTrigger?.Invoke();
    }

    void OnMouseUpAsButton()
    {
        // Unity calls this only when the mouse is released over the same collider it went down on,
        // so dragging off skips OnTriggerRelease.
        OnTriggerRelease?.Invoke();
    }
}
