/*
 * Fetches aircraft lists, either offline lines from a text resource or web requests, and keeps one
 * 3D marker per aircraft Id on the map. FixedUpdate first dead-reckons every aircraft marker. It
 * then either replays an offline line every 20th frame or starts a request when none is in flight.
 * Both sources parse JSON into AircraftList and call MapAircrafts, which removes stale markers,
 * updates existing ones and creates new ones. Selection arrives through
 * InteractiveAircraft.OnSelected, focus exits through Selector and TestInputBroadcaster, and map
 * moves redraw the selected path. Aircraft, flight-path and airport markers share
 * control.markers3D and are told apart by transform name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using System.Linq;

// This script queries for online aircraft and draws their markers on a new 3D map
public class MapAircraftMarkers : MonoBehaviour
{
    // Offline settings
    private bool useOfflineData = true;
    private List<string> offlineAircraftData;
    private int offlineQueryIndex;
    /// <summary>
    /// When set, each successful response text is kept in queryResults and appended to a file on
    /// destroy. It also widens the query distance to 200.
    /// </summary>
    private bool captureNewData;
    private List<string> queryResults;
    private StreamWriter writer;

    // Online settings
    private string currQuery = "";
    private string queryPrefix = "http://public-api.adsbexchange.com/VirtualRadar/AircraftList.json?";
    private string querySuffix = "&trFmt=fa&refreshTrails=1&fDstL=0&fDstU=";
    private WWW www;
    private bool wwwReady = true;
    private IEnumerator aircraftMapCoroutine;
    /// <summary>
    /// Holds the latest parsed list from either source. SelectRandomAircraft picks from it.
    /// </summary>
    private AircraftList result;

    // Reference to preconfigured, but temporarily disabled, map
    private OnlineMaps map;
    private OnlineMapsTileSetControl control;

    // Display states
    public MapDetail mapDetail;
    public SelectedAircraftDetail aircraftDetail;
    public HelpMenu helpMenu;

    // Marker values
    public GameObject flightPathMarker;
    public GameObject aircraftMarker;
    /// <summary>
    /// Matches the 60-unit default scale that InteractiveAircraft applies.
    /// </summary>
    private float aircraftMarkerScale = 60f;
    private float groundAltitudeThreshold = 70f;
    private int aircraftMinMapZoom = 1;
    private int aircraftMaxMapZoom = 20;

    private OnlineMapsMarker3D marker3D;
    private InteractiveAircraft currSelectedAircraft;
    private InteractiveAircraft randSelectedAircraft;

    // Delta time logging
    private float prevQueryTime;
    private float currQueryTime;
    private float deltaTime;
    private List<float> timeDeltas;

    // Conversions
    private float m_mapScale;

    void OnEnable()
    {
        // Attach to broadcasters
        InteractiveAircraft.OnSelected += UpdateSelectedAircraft;
        Selector.OnExitFocus += OnExitFocus;
        TestInputBroadcaster.ExitFocus += OnExitFocus;
        InterceptMapInput.ChangeMapPosition += OnChangeMapPosition;
        TestInputBroadcaster.OnHome += ToggleHelpMenu;
    }

    void OnDisable()
    {
        InteractiveAircraft.OnSelected -= UpdateSelectedAircraft;
        Selector.OnExitFocus -= OnExitFocus;
        TestInputBroadcaster.ExitFocus -= OnExitFocus;
        InterceptMapInput.ChangeMapPosition -= OnChangeMapPosition;
        TestInputBroadcaster.OnHome -= ToggleHelpMenu;
    }

    private void OnDestroy()
    {
        if (captureNewData && queryResults.Count > 0)
        {
            // The file is opened in append mode, so each session's captures follow earlier ones,
            // one response per line.
            StreamWriter newWriter = new StreamWriter("Assets/Resources/adsb_data.txt", true);
            if (newWriter != null)
            {
                foreach (string str in queryResults)
                {
                    newWriter.WriteLine(str);
                }
            }

            newWriter.Close();
        }
    }

    private void Start()
    {
        aircraftDetail.gameObject.SetActive(false);

        if (useOfflineData)
        {
            offlineAircraftData = new List<string>();
            LoadAircraftData();
        }

        if (captureNewData)
        {
            queryResults = new List<string>();
        }

        // Given the assumption that online maps has already been configured in a separate instance.
        // Good idea to store a reference to the control component
        control = GetComponent<OnlineMapsTileSetControl>();
        if (control == null) Debug.LogError("You must use the 3D control (Texture or Tileset).");

        // If we want to support dynamic rendering map rendering, let's track the map for markers in real time
        map = GetComponent<OnlineMaps>();
        if (map == null)
        {
            Debug.LogError("You must use an instance of online map");
        }

        double posX, posY;
        // GetPosition yields longitude then latitude, which matches OnUpdateMap's parameter order.
        map.GetPosition(out posX, out posY);
        // The zoom is forced to 11, and the first query is centred on the current position with a
        // distance of 30.
        map.zoom = 11;

        OnUpdateMap(posX, posY, 30);
    }

    private void FixedUpdate()
    {
        // Markers move every physics step, whatever the rate at which data arrives.
        MoveMarkers();

        // Offline testing - Offline
        if (useOfflineData)
        {
            OfflineAircraftUpdate();
            return;
        }

        // Catch angry API
        if (wwwReady)
        {
            // wwwReady is cleared while a request is in flight, so at most one runs at a time. It
            // is set again once the response or its error has arrived.
            OnUpdateQuery();
        }
    }

    private void ToggleHelpMenu()
    {
        if (helpMenu != null)
        {
            if (helpMenu.isVisible)
            {
                helpMenu.Hide();
            }
            else
            {
                helpMenu.Show();
                OnExitFocus();
            }
        }
    }

    public void LoadAircraftData()
    {
        // Load data from external source or specified directory in project
        TextAsset asset = Resources.Load<TextAsset>("ADSB");
        if (asset != null)
        {
            // Each line must hold one complete JSON AircraftList, because OfflineAircraftUpdate
            // parses lines one at a time.
            string[] lines = asset.text.Split("\n"[0]);
            for (int i = 0; i < lines.Length; i++)
            {
                offlineAircraftData.Add(lines[i]);
            }
        }
        else
        {
            Debug.LogError("Couldn't read textasset from resources");
        }
    }

    public void OnUpdateMap(double longitude, double latitude, int dist)
    {
        // The scale is refreshed here so that Move uses the current map width.
        UpdateMapScale();
        mapDetail.OnUpdateMapDetail((float)latitude, (float)longitude);

        if (currSelectedAircraft != null)
        {
            aircraftDetail.UpdateText(currSelectedAircraft.metadata);
        }

        // dist is the last value, appended right after querySuffix.
        currQuery = queryPrefix
            + "lat=" + latitude
            + "&lng=" + longitude
            + querySuffix + dist;

        if (captureNewData)
        {
            // Tile loading update - capture worst possible path scenario
            currQuery = queryPrefix
            + "lat=" + latitude
            + "&lng=" + longitude
            + querySuffix + 200;
        }
    }

    public void OnUpdateQuery()
    {
        // The coroutine reference is kept in aircraftMapCoroutine, overwriting any earlier one.
        aircraftMapCoroutine = UpdateAircrafts(currQuery);
        StartCoroutine(aircraftMapCoroutine);
    }

    public void OnChangeMapPosition()
    {
        if (currSelectedAircraft != null)
        {
            // Remove all flight path markers on map
            CleanupFlightPathMarkers();

            // Redraw path if changed map area
            if (currSelectedAircraft.isActiveAndEnabled)
            {
                // The path is rebuilt from scratch because segments are drawn only between markers
                // in view at draw time.
                currSelectedAircraft.ShowFlightPath(control);
            }
        }
    }

    private void OfflineAircraftUpdate()
    {
        // Advances one line every 20 rendered frames. Example: a 100-line resource replays in full
        // over 2000 frames, then the index wraps to 0 and the replay repeats.
        if (Time.frameCount % 20 == 0)
        {
            if (offlineAircraftData != null)
            {
                if (offlineQueryIndex >= 0 && offlineQueryIndex < offlineAircraftData.Count)
                {
                    string line = offlineAircraftData[offlineQueryIndex];
                    // The parsed list is stored in result, the same field that online updates use.
                    result = JsonUtility.FromJson<AircraftList>(line);

                    if (result != null)
                    {
                        if (result.acList != null)
                        {
                            MapAircrafts(result.acList);
                        }
                    }
                }

                offlineQueryIndex++;

                // Reset coroutine so it pulls from the entire collection
                if (offlineQueryIndex >= offlineAircraftData.Count)
                {
                    offlineQueryIndex = 0;
                }
            }
            else
            {
                Debug.LogError("No offline aircraft data provided - is the file accessible?");
            }
        }
    }

    private IEnumerator UpdateAircrafts(string query)
    {
        wwwReady = false;

        www = new WWW(query);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            if (captureNewData)
            {
                queryResults.Add(www.text);
            }

            result = JsonUtility.FromJson<AircraftList>(www.text);
            if (result != null && result.acList != null)
            {
                MapAircrafts(result.acList);
            }
        }
        else
        {
            Debug.LogWarning("WWW request returned an error");
        }

        // Reset on success and on error alike, so a failed request does not block later ones.
        wwwReady = true;
    }

    private void MapAircrafts(Aircraft[] acList)
    {
        // Stale markers are removed first, so only aircraft present in this list remain before
        // updating.
        CleanupAircrafts(acList);

        // Update and map all aircrafts
        foreach (Aircraft ac in acList)
        {
            // Markers are matched by id, which CreateAircraftMarker sets to the aircraft's Id. The
            // lookup is a linear scan for each aircraft.
            var checkMarker = FindMarker(ac.Id);
            if (checkMarker != null)
            {
                UpdateAircraftMarker(checkMarker, ac);
            }
            else
            {
                CreateAircraftMarker(ac);
            }
        }
    }

    // Map an aircraft marker
    private void CreateAircraftMarker(Aircraft ac)
    {
        // Attach to map
        Vector3 loc = new Vector3(ac.Long, ac.Lat, ac.Alt);
        marker3D = control.AddMarker3D(loc, aircraftMarker, aircraftMarkerScale, ac.Id);
        // Initialize already calls UpdateState, so the record is applied twice when a marker is
        // created.
        marker3D.transform.gameObject.GetComponent<InteractiveAircraft>().Initialize(ac);

        // Marker
        marker3D.metadata = ac;

        // Update metadata
        marker3D.transform.gameObject.GetComponent<InteractiveAircraft>().UpdateState(ac);

        marker3D.range = new OnlineMapsRange(aircraftMinMapZoom, aircraftMaxMapZoom, 3, 20);

        // Metadata
        marker3D.transform.name = ac.Id.ToString();
        marker3D.transform.tag = "Selectable"; 
    }

    public void UpdateAircraftMarker(OnlineMapsMarker3D mark, Aircraft ac)
    {
        if (mark != null)
        {
            mark.metadata = ac;
            mark.transform.gameObject.GetComponent<InteractiveAircraft>().UpdateState(ac);
            // SetPosition snaps the marker to the reported location, replacing any distance Move
            // added since the last update.
            mark.SetPosition(ac.Long, ac.Lat, ac.Alt);
        }
    }

    private void UpdateSelectedAircraft(InteractiveAircraft newSelectedAircraft)
    {
        if (currSelectedAircraft != null)
        {
            // The previous aircraft loses focus and its path is removed before the new path is
            // drawn, so only one path shows at a time.
            currSelectedAircraft.OnExitFocus();
            CleanupFlightPathMarkers();
        }
       
        currSelectedAircraft = newSelectedAircraft;
        currSelectedAircraft.ShowFlightPath(control);

        // Update selected state for ac
        aircraftDetail.UpdateText(currSelectedAircraft.metadata);
        aircraftDetail.gameObject.SetActive(true);
    }

    public void CleanupFlightPathMarkers()
    {
        // Clear by iterating through markers
        foreach (OnlineMapsMarker3D mark in control.markers3D)
        {
            // Path markers are identified by the name prefix that ShowFlightPath gives them.
            if (mark.transform.name.Contains("flightpathmarker"))
            {
                control.RemoveMarker3D(mark);
            }
        }

        // Clear by iterating through scene gameobjects with tag
        foreach (GameObject line in GameObject.FindGameObjectsWithTag("FlightPathLine"))
        {
            // Lines are separate scene objects, not markers, so they are found by the tag set when
            // they were drawn.
            DestroyImmediate(line);
        }
    }

    private void OnExitFocus()
    {
        aircraftDetail.gameObject.SetActive(false);

        // Paths are cleared whether or not an aircraft was selected.
        if (currSelectedAircraft != null)
        {
            currSelectedAircraft.OnExitFocus();
            CleanupFlightPathMarkers();
        }
        else
        {
            // Clear all flight paths
            CleanupFlightPathMarkers();
        }

        currSelectedAircraft = null;
    }

    public void MoveMarkers()
    {
        foreach (OnlineMapsMarker3D mark in control.markers3D)
        {
            // Only markers carrying InteractiveAircraft move. Markers without that component are
            // skipped.
            InteractiveAircraft ac = mark.transform.gameObject.GetComponent<InteractiveAircraft>();
            if (ac != null)
            {
                ac.Move(mark, m_mapScale);
            }
        }
    }

    public void UpdateMapScale()
    {
        // The map control scale x, will scale the tileset width 
        float mapGameWorldWidth = map.tilesetWidth * transform.localScale.x;
        // The extent is measured along the bottom edge, from the left longitude to the
        // bottom-right corner at the same latitude. Only its x component is used.
        Vector2 mapCoordinateExtents = OnlineMapsUtils.DistanceBetweenPoints(
            new Vector2(map.topLeftPosition.x, map.bottomRightPosition.y),
            map.bottomRightPosition);

        m_mapScale = mapGameWorldWidth / mapCoordinateExtents.x;
    }

    public OnlineMapsMarker3D FindMarker(int id)
    {
        foreach (OnlineMapsMarker3D mark in control.markers3D)
        {
            if (mark.id == id)
            {
                return mark;
            }
        }

        return null;
    }

    public void ClearAircraftMarkers()
    {
        foreach (OnlineMapsMarker3D mark in control.markers3D)
        {
            // Airport markers are kept. A focused aircraft is unfocused first, so its visual state
            // is reset before removal.
            if (!mark.transform.name.Contains("airport"))
            {
                InteractiveAircraft ac = mark.transform.gameObject.GetComponent<InteractiveAircraft>();
                if (ac != null && ac.focus)
                {
                    ac.OnExitFocus();
                }

                control.RemoveMarker3D(mark);
            }
        }
    }

    public bool FindAircraft(int id, Aircraft[] aircraftList)
    {
        foreach (Aircraft ac in aircraftList)
        {
            if (id == ac.Id)
            {
                return true;
            }
        }

        return false;
    }

    public void SelectRandomAircraft()
    {
        Aircraft[] aircraftArr = result.acList;
        // Uses the most recent list. Integer Random.Range excludes the upper bound, so the index
        // stays within 0 to Length - 1.
        int index = UnityEngine.Random.Range(0, aircraftArr.Length);
        Aircraft randomAircraft = aircraftArr[index];

        // Test Input
        if (FindMarker(randomAircraft.Id).transform.gameObject.TryGetComponent(out InteractiveAircraft foundAircraft))
        {
            foundAircraft.OnButtonRelease();
        }
    }

    public void DeselectCurrentAircraft()
    {
        OnExitFocus();
    }

    public void CleanupAircrafts(Aircraft[] aircraftList)
    {
        foreach (OnlineMapsMarker3D mark in control.markers3D)
        {
            // A marker is removed only when its id is missing from the new list and its name marks
            // it as neither an airport nor a path marker.
            if (!FindAircraft(mark.id, aircraftList) && !mark.transform.name.Contains("airport") && !mark.transform.name.Contains("flightpathmarker"))
            {
                control.RemoveMarker3D(mark);
            }
        }
    }
}
