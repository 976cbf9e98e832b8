/*
 * Places four fixed airport markers on the 3D map once at start, from hard-coded latitude and
 * longitude pairs. Each marker is named airport_ plus its code, and MapAircraftMarkers checks that
 * name to leave airports in place when it clears aircraft.
 */
using UnityEngine;

public class MapAirportMarkers : MonoBehaviour
{
    private OnlineMapsTileSetControl control;
    public GameObject airportMarker;
    private OnlineMapsMarker3D marker;

    private float airportMarkerScale = 60f;
    private const float sfoLat = 37.6213f;
    private const float sfoLong = -122.379f;
    private const float sjcLat = 37.3639f;
    private const float sjcLong = -121.9289f;
    private const float oakLat = 37.7126f;
    private const float oakLong = -122.2197f;
    private const float smfLat = 38.6951f;
    private const float smfLong = -121.5901f;

    private void Start()
    {
        control = GetComponent<OnlineMapsTileSetControl>();
        if (control == null) Debug.LogError("You must use the 3D control (Texture or Tileset).");

        MapAirports();
    }
    private void MapAirports()
    {
        CreateAirportMarker(sfoLong, sfoLat, "SFO");
        CreateAirportMarker(sjcLong, sjcLat, "SJC");
        CreateAirportMarker(oakLong, oakLat, "OAK");
        CreateAirportMarker(smfLong, smfLat, "SMF");
    }
    private void CreateAirportMarker(float lng, float lat, string airportName)
    {
        // Longitude goes in x and latitude in y, as with the aircraft markers.
        Vector2 airportLoc = new Vector2(lng, lat);
        // Every airport marker gets id 99. Cleanup code tells airports apart from aircraft by
        // name, not by id.
        marker = control.AddMarker3D(airportLoc, airportMarker, airportMarkerScale, 99);
        marker.range = new OnlineMapsRange(1, 20, 3, 20);
        marker.transform.name = "airport_" + airportName;
    }
}
