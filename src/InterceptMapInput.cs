/*
 * Turns button and joystick events from two input broadcasters into map zoom and pan calls on
 * OnlineMapsControlBase.instance. After each change it raises ChangeMapPosition so that listeners
 * can redraw what depends on the view. Handlers are attached in OnEnable and detached in
 * OnDisable, so the static events stop reaching this component once it is disabled. Selection
 * requests are forwarded to the MapAircraftMarkers component on the control's GameObject.
 */
using UnityEngine;

// Relies on Online Maps control tool
[RequireComponent(typeof(OnlineMapsControlBase))]
public class InterceptMapInput : MonoBehaviour
{
    /// <summary>
    /// MapAircraftMarkers listens to this event and rebuilds the selected aircraft's flight path.
    /// </summary>
    public delegate void UpdateMapPosition();
    public static event UpdateMapPosition ChangeMapPosition;

    /// <summary>
    /// Both broadcasters feed the same handlers, so either input source drives the map identically.
    /// </summary>
    public void OnEnable()
    {
        WandInputBroadcaster.OnButton1 += ZoomIn;
        WandInputBroadcaster.OnButton2 += ZoomOut;
        WandInputBroadcaster.OnJoystickInput += MoveMapCenter;

        TestInputBroadcaster.OnButton1 += ZoomIn;
        TestInputBroadcaster.OnButton2 += ZoomOut;
        TestInputBroadcaster.OnButtonB += DeselectAircraft;
        TestInputBroadcaster.OnRightShoulder += SelectRandomAircraft;
        TestInputBroadcaster.OnJoystickInput += MoveMapCenter;
    }

    public void OnDisable()
    {
        WandInputBroadcaster.OnButton1 -= ZoomIn;
        WandInputBroadcaster.OnButton2 -= ZoomOut;
        WandInputBroadcaster.OnJoystickInput -= MoveMapCenter;

        TestInputBroadcaster.OnButton1 -= ZoomIn;
        TestInputBroadcaster.OnButton2 -= ZoomOut;
        TestInputBroadcaster.OnButtonB -= DeselectAircraft;
        TestInputBroadcaster.OnRightShoulder -= SelectRandomAircraft;
        TestInputBroadcaster.OnJoystickInput -= MoveMapCenter;
    }

    private void ZoomIn()
    {
        // Zooms by one step. ZoomOut mirrors this with -1.
        OnlineMapsControlBase.instance.Zoom(1);
        if (ChangeMapPosition != null)
        {
            ChangeMapPosition();
        }
    }

    private void ZoomOut()
    {
        OnlineMapsControlBase.instance.Zoom(-1);
        if (ChangeMapPosition != null)
        {
            ChangeMapPosition();
        }
    }

    private void MoveMapCenter(Vector2 axisInput)
    {
        // Joystick axes are passed through unscaled as the map move amounts.
        OnlineMapsControlBase.instance.MoveMap(axisInput.x, axisInput.y);

        if (ChangeMapPosition != null)
        {
            ChangeMapPosition();
        }
    }

    private void DeselectAircraft()
    {
        // Requires MapAircraftMarkers on the same GameObject as the control instance.
        OnlineMapsControlBase.instance.GetComponent<MapAircraftMarkers>().DeselectCurrentAircraft();
    }

    private void SelectRandomAircraft()
    {
        OnlineMapsControlBase.instance.GetComponent<MapAircraftMarkers>().SelectRandomAircraft();
    }
}
