/*
 * Drives one aircraft marker on the 3D map. It picks and instantiates a model prefab, copies the
 * latest Aircraft record into heading and call-sign text, and swaps materials and scale as the
 * pointer hovers over, selects or leaves it. Between data updates, Move pushes the marker along
 * the model's forward axis at the reported ground speed. ShowFlightPath turns the record's trail
 * array into a chain of path markers joined by stretched line objects. Selection is broadcast
 * through the static OnSelected event, and the focus and highlight flags gate every visual change,
 * so a focused aircraft keeps its focus look until OnExitFocus clears it.
 */
using UnityEngine;

public class InteractiveAircraft : ATCSelectable
{
    // Materials during hover interactions
    public Material focusMaterial;

    // Downstream id data
    public Aircraft metadata;

    // UnityEngine components
    public GameObject aircraftModel;
    public GameObject flightPathMarker;
    public GameObject flightPathLine;
    public DetailPanel detailPanel;
    public CallSignPanel callSignPanel;

    // Conversion between knots and kilometers per hour
    const float knotsTokm = 1.852f;

    // Conversion between hours and seconds
    const float secondsPerHour = 3600f;

    // Aircraft speed calculation in Move()
    private float m_aircraftSpeed;
    private float m_aircraftMoveMagnitude;
    private Vector3 m_aircraftMoveVector;

    // Initialize scale adjustment in hover
    private float hoverScalar = 1.25f;

    // Map interaction states
    public bool highlight;
    public bool focus;

    // Marker hover width scalar attributes
    private Vector3 defaultScale;
    private Vector3 hoverScale;

    // Flight path markers
    private OnlineMapsMarker3D marker3D;
    private OnlineMapsMarker3D prevMarker;
    private OnlineMapsMarker3D lastMarker;

    // Aircraft models
    public GameObject boeingAircraft;
    public GameObject airbusAircraft;
    public GameObject cessnaAircraft;
    public GameObject beechAircraft;
    public GameObject embraerAircraft;
    public GameObject eurocopterAircraft;

    /// <summary>
    /// MapAircraftMarkers subscribes to this event and, in response, clears focus on the previously
    /// selected aircraft before showing this one's path.
    /// </summary>
    public delegate void SelectedAircraft(InteractiveAircraft aircraft);
    public static event SelectedAircraft OnSelected;

    void Start()
    {
        // defaultMaterial and hoverMaterial are inherited fields. The default is loaded here by
        // resource name and applied at once, so any value set for it beforehand is replaced.
        defaultMaterial = Resources.Load("AircraftDefault", typeof(Material)) as Material;
        ChangeMaterial(defaultMaterial);

        if (hoverMaterial == null)
        {
            Debug.LogError("No hover material provided for this interactive aircraft");
        }

        if(focusMaterial == null)
        {
            Debug.LogError("No focus material provided for this interactive aircraft");
        }

        if (detailPanel != null)
        {
            detailPanel.gameObject.SetActive(false);
        }
        else
        {
            Debug.LogError("Please provide a valid detail panel for this interactive aircraft");
        }

        if (callSignPanel != null)
        {
            callSignPanel.gameObject.SetActive(false);
        }
        else
        {
            Debug.LogError("Please provide a valid call sign panel for this interactive aircraft");
        }

        // Marker size is fixed at 60 units, and hover enlarges it to 60 × 1.25 = 75. OnExit
        // restores 60.
        defaultScale = Vector3.one * 60;
        hoverScale = defaultScale * hoverScalar;
        tag = "Selectable";
    }

    /// <summary>
    /// Stores the record, attaches the model prefab under aircraftModel and then applies heading
    /// and call sign. The model must exist before renderers can take materials.
    /// </summary>
    public void Initialize(Aircraft ac)
    {
        metadata = ac;
        InitializeModel(ac.Mdl, ac.Man);
        UpdateState(ac);
    }

    public void UpdateState(Aircraft ac)
    {
        metadata = ac;

        if (callSignPanel != null)
        {
            callSignPanel.UpdateText(ac.Call);
        }

        if (aircraftModel != null)
        {
            // Trak becomes the model's yaw, and Move travels along the model's forward axis. This
            // heading therefore sets the dead-reckoning direction until the next update.
            aircraftModel.transform.eulerAngles = new Vector3(0, ac.Trak, 0);
        }
    }

    public override void OnButtonRelease()
    {
        // Only the first release while unfocused has an effect. A second release on a focused
        // aircraft neither reapplies the material nor raises OnSelected again.
        if (!focus)
        {
            focus = true;
            ChangeMaterial(focusMaterial);

            if (OnSelected != null)
            {
                OnSelected(this);
            }
        }
    }

    public override void OnHover()
    {
        // Hover is ignored while highlighted or focused, so it cannot overwrite the focus material
        // or scale.
        if (!highlight && !focus)
        {
            ChangeMaterial(hoverMaterial);
            callSignPanel.gameObject.SetActive(true);
            transform.localScale = hoverScale;
        }
    }

    public void OnExitFocus()
    {
        // focus is cleared before OnExit because OnExit restores defaults only when neither flag
        // is set.
        focus = false;
        OnExit();
    }

    public override void OnExit()
    {
        if (!highlight && !focus)
        {
            // Ensure default states are restored
            ChangeMaterial(defaultMaterial);
            transform.localScale = defaultScale;
            callSignPanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Dead-reckons the marker for one physics step. mapScale comes from
    /// MapAircraftMarkers.UpdateMapScale.
    /// </summary>
    public void Move(OnlineMapsMarker3D mark, float mapScale)
    {
        // The state of the Aircraft metadata has several factors that can change how it moves
        // Alt is how high they're in the sky in feet, ground speed, target alt and VSI, for example 
        // Just covering speed for now
        m_aircraftSpeed = (0.5f * (((metadata.Spd * knotsTokm) / secondsPerHour)));
        // Move is called from FixedUpdate, so Time.deltaTime here is the fixed step. Multiplying
        // by mapScale turns the distance into world units.
        m_aircraftMoveMagnitude = (Time.deltaTime * mapScale) * m_aircraftSpeed;
        m_aircraftMoveVector = aircraftModel.transform.forward * m_aircraftMoveMagnitude;
        mark.transform.Translate(m_aircraftMoveVector);
    }

    /// <summary>
    /// Cot is read as a flat array of four-value records: index i is latitude, i + 1 longitude and
    /// i + 3 altitude, with i + 2 unused here. Nothing is drawn when the array is null or shorter
    /// than one record.
    /// </summary>
    public void ShowFlightPath(OnlineMapsTileSetControl control)
    {
        if (metadata.Cot != null && metadata.Cot.Length >= 4)
        {
            int cotInterval = 4;
            int markerIndex = 0;

            // The step grows by one record for every full 500 entries. Example: 1200 entries give
            // 1200 / 500 = 2, so the step is 8 and every second record is used. Under 500 entries
            // the step stays 4.
            int prevMarkerInterval = (int)Mathf.Floor(metadata.Cot.Length / 500);
            if(prevMarkerInterval > 0){
                cotInterval = cotInterval * prevMarkerInterval;
            }

            // Create Marker for initial state
            int lasti = 0;
            // The bound Length - cotInterval keeps i + 3 inside the array. Example: 12 entries
            // with step 4 visit i = 0, 4, 8, leaving lasti = 8.
            for (int i = 0; i <= metadata.Cot.Length - cotInterval; i += cotInterval)
            {
                // prevMarker holds the marker placed on the prior pass, so each segment joins
                // consecutive sampled points.
                prevMarker = marker3D;
                float lat = metadata.Cot[i];
                float lng = metadata.Cot[i + 1];
                float alt = metadata.Cot[i + 3];
                Vector3 loc = new Vector3(lng, lat, alt);

                // The record index i is passed as the marker id.
                marker3D = control.AddMarker3D(loc, flightPathMarker, 2f, i);
                marker3D.range = new OnlineMapsRange(1, 20, 3, 20);
                marker3D.transform.name = "flightpathmarker" + markerIndex;

                // Link marker to prev to create line
                DrawFlightPathLine(prevMarker, marker3D, markerIndex);

                markerIndex++;
                lasti = i;
            }

            // The last sampled record is placed again as a standalone marker, which anchors the
            // final segment.
            float finallat = metadata.Cot[lasti];
            float finallng = metadata.Cot[lasti + 1];
            float finalalt = metadata.Cot[lasti + 3];
            Vector3 finalm = new Vector3(finallng, finallat, finalalt);

            marker3D = control.AddMarker3D(finalm, flightPathMarker, 2f, markerIndex);
            marker3D.range = new OnlineMapsRange(1, 20, 3, 20);
            marker3D.transform.name = "flightpathmarker" + markerIndex;

            // A further marker at the aircraft's current position closes the path, so the trail
            // ends where the aircraft is now.
            Vector3 acLoc = new Vector3(metadata.Long, metadata.Lat, metadata.Alt);
            lastMarker = control.AddMarker3D(acLoc, flightPathMarker, 2f, markerIndex + 1);
            lastMarker.range = new OnlineMapsRange(1, 20, 3, 20);
            lastMarker.transform.name = "flightpathmarker" + markerIndex;

            // Draw last line from second to last marker plot to AC position
            DrawLastFlightPathLine(marker3D, lastMarker, markerIndex);

            return;
        }
    }

    private void DrawFlightPathLine(OnlineMapsMarker3D start, OnlineMapsMarker3D end, int index)
    {
        // Segments are drawn only when both markers are in the map view and still have transforms,
        // so off-screen points leave gaps in the chain.
        if (start != null && end != null && start.inMapView && end.inMapView && start.transform != null && end.transform != null)
        {
            GameObject newLine = Instantiate(flightPathLine);
            SetLinePosition(newLine, start.transform, end.transform);

            // CleanupFlightPathMarkers finds lines by this tag to destroy them.
            newLine.tag = "FlightPathLine";
            newLine.transform.name = "flightpathline" + index;
        }
    }

    private void DrawLastFlightPathLine(OnlineMapsMarker3D start, OnlineMapsMarker3D end, int index)
    {
        // Unlike DrawFlightPathLine, this omits the in-view check, so the segment to the aircraft
        // is drawn even when one end lies outside the view.
        if (start != null && end != null && start.transform != null && end.transform != null)
        {
            GameObject newLine = Instantiate(flightPathLine);
            SetLinePosition(newLine, start.transform, end.transform);

            newLine.tag = "FlightPathLine";
            newLine.transform.name = "flightpathline" + index;
        }
    }

    /// <summary>
    /// Places the line prefab so that its local y axis spans from start to end.
    /// </summary>
    private void SetLinePosition(GameObject line, Transform start, Transform end)
    {
        // Adjust height so fully stretches between the two points
        Vector3 scale = line.transform.localScale;
        var distance = Vector3.Distance(start.position, end.position);
        // Half the distance is used as the y scale. Example: ends 10 units apart give scale.y = 5,
        // with the centre at the midpoint.
        scale.y = distance * 0.5f;
        line.transform.localScale = scale;

        // move the end point to set position between the two point
        var pos = (start.position + end.position) * 0.5f;
        line.transform.position = pos;

        // perpendicular to start and target
        Vector3 distanceVertical = end.position - line.transform.position;
        // Coincident ends give a zero vector, which has no direction for LookRotation, so the
        // rotation is left as is.
        if (distanceVertical != Vector3.zero)
        {
            Quaternion yaw = Quaternion.LookRotation(distanceVertical, Vector3.up);
            Quaternion pitch = Quaternion.Euler(90f, 0, 0f);
            // LookRotation aims local z at the end point. The 90° turn about x, applied first,
            // maps local y onto local z, so the line's y axis ends up pointing along the segment.
            line.transform.rotation = yaw * pitch;
        }
    }

    private void ChangeMaterial(Material mat)
    {
        // Nothing changes while the model is inactive in the hierarchy, and that includes the
        // material set in Start.
        if (aircraftModel.activeInHierarchy)
        {
            // This also reaches the renderers of the model instantiated by InitializeModel,
            // because that model is parented under aircraftModel.
            Renderer[] renderers = aircraftModel.transform.GetComponentsInChildren<Renderer>();
            foreach (Renderer r in renderers)
            {
                r.material = mat;
            }
        }
    }

    /// <summary>
    /// Case-insensitive substring test. Null or empty text on either side returns false.
    /// </summary>
    private bool StringContains(string targetString, string substring)
    {
        if (targetString != null && substring != null && targetString != "" && substring != "")
        {
            string targetLower = targetString.ToLower();
            string substringLower = substring.ToLower();
            return targetLower.Contains(substringLower);
        }

        return false;
    }

    private void InitializeModel(string model, string manufacturer)
    {
        // The chosen prefab is copied and parented under aircraftModel at its local origin. The
        // model then follows the marker and the heading applied to aircraftModel.
        GameObject template = Instantiate(FindAircraftModel(model, manufacturer));
        template.transform.parent = aircraftModel.transform;
        template.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Branches are tested top to bottom and the first match wins, so their order settles inputs
    /// that match several keywords. Each branch also requires its prefab to be assigned, and an
    /// unassigned prefab lets the search fall through to later branches. Three branches test the
    /// model string as well as, or instead of, the manufacturer. When nothing matches, the
    /// boeingAircraft field is returned.
    /// </summary>
    private GameObject FindAircraftModel(string model, string manufacturer)
    {
        if (StringContains(manufacturer, "boeing") && boeingAircraft != null)
        {
            return boeingAircraft;
        }
        else if (StringContains(manufacturer, "airbus") && airbusAircraft != null)
        {
            return airbusAircraft;
        }
        else if ((StringContains(manufacturer, "cessna") || StringContains(model, "piper")) && cessnaAircraft != null)
        {
            return cessnaAircraft;
        }
        else if (StringContains(manufacturer, "beech") && beechAircraft != null)
        {
            return beechAircraft;
        }
        else if ((StringContains(manufacturer, "embraer") || StringContains(model, "learjet")) && embraerAircraft != null)
        {
            return embraerAircraft;
        }
        else if (StringContains(manufacturer, "eurocopter") && eurocopterAircraft != null)
        {
            return eurocopterAircraft;
        } 
        else if(StringContains(model, "helicopter") && eurocopterAircraft != null)
        {
            return eurocopterAircraft;
        } 
        else
        {
            return boeingAircraft;
        }
    }
}
