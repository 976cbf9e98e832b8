using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

// This script responds to changes in the settings and updates the map accordingly
public class SettingsManager : MonoBehaviour
{
    private OnlineMaps map;
    private OnlineMapsTileSetControl tileSetControl;
    private Slider elevationSlider;
    private Slider zoomSlider;
    private Dropdown mapType;

    /// <summary>
    /// These strings become the dropdown options and are assigned directly to map.mapType, so each
    /// must be a map type id OnlineMaps accepts.
    /// </summary>
    string[] mapTypeOptions = new string[] { "arcgis.worldimagery", "arcgis.worldstreetmap", "arcgis.oceanbasemap" };

    // Start is called before the first frame update
    void Start()
    {
        map = GetComponent<OnlineMaps>();
        if (map == null)
        {
            Debug.Log("Settings Manager must be attached to an object with OnlineMaps");
        }

        tileSetControl = GetComponent<OnlineMapsTileSetControl>();
        if (tileSetControl == null)
        {
            Debug.Log("Settings Manager must be attached to an object with OnlineMapsTileSetControl");
        }

        // GameObject.Find returns null if no object has this exact name, so GetComponent here
        // would throw before the null check is reached.
        elevationSlider = GameObject.Find("ElevationSlider").GetComponent<Slider>();
        if (elevationSlider != null)
        {
            elevationSlider.onValueChanged.AddListener(delegate { OnElevationValueChanged(); });
        }

        mapType = GameObject.Find("MapTypeDropdown").GetComponent<Dropdown>();
        if (mapType != null)
        {
            mapType.onValueChanged.AddListener(delegate { OnMapTypeChanged(); });
        }

        // Runs after the listener is attached. Clearing and adding options may already fire
        // onValueChanged.
        InitializeMapTypeDropdown();

        zoomSlider = GameObject.Find("ZoomSlider").GetComponent<Slider>();
        if (zoomSlider != null)
        {
            zoomSlider.onValueChanged.AddListener(delegate { OnZoomValueChanged(); });
        }
    }

    void InitializeMapTypeDropdown()
    {
        mapType.ClearOptions();
        List<string> options = new List<string>(mapTypeOptions);
        mapType.AddOptions(options);
    }

    //Convert the Slider float value to an integer value for elevation.
    void OnElevationValueChanged()
    {
        // Slider value is scaled by 10 and rounded, e.g. 0.37 gives 4.
        tileSetControl.elevationScale = Mathf.Round(elevationSlider.value * 10);
        Debug.Log("Elevation value changed: " + elevationSlider.value);
    }

    //Convert the Slider float value to an integer value for zoom.
    void OnZoomValueChanged()
    {
        // Slider value times 10, rounded to a whole zoom level, e.g. 1.26 gives zoom 13.
        map.zoom = (int)Mathf.Round(zoomSlider.value * 10);
        Debug.Log("Zoom value changed: " + zoomSlider.value);
    }

    //Convert the value of the Dropdown to a string value for mapType.
    void OnMapTypeChanged()
    {
        // Uses the option text, so it relies on the options being the map type ids set above.
        string selectedMapType = mapType.options[mapType.value].text;
        map.mapType = selectedMapType;

        Debug.Log("Map type changed: " + selectedMapType);
    }
}
