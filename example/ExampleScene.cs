/*
 * Builds the app's whole object graph in code: two detail panels whose Text fields point at child
 * labels, the help and settings menus, prefab templates for markers and aircraft, the map object
 * with its map scripts, an input object, and the wand, camera and player rig. Three helpers keep
 * this short: Child makes a parented object with components, Label makes a Text under a parent,
 * and Prefab makes an unparented template. Build only creates objects and fills public fields, so
 * the map's marker scripts receive panels, a menu and prefabs made earlier in the same call. Host
 * later finds several of these objects by the names given here.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ZaldeVik;

/// <summary>
/// The app's scene, built in code as a Unity scene would hold it.
/// </summary>
public static class ExampleScene
{
    /// <summary>
    /// Each listed type is added in turn to the new object; with no types the result is a bare
    /// holder, as used for the aircraft's Model and panel objects.
    /// </summary>
    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    /// <summary>
    /// The label's object name is what Host.Show prints before each Text's content, so these names
    /// label that output.
    /// </summary>
    static Text Label(GameObject parent, string name)
    {
        return Child(parent, name, typeof(Text)).GetComponent<Text>();
    }

    /// <summary>
    /// Unlike Child, the template gets no parent; marker code clones prefabs later, as
    /// OnlineMapsTileSetControl.AddMarker3D calls Instantiate on the prefab it is given.
    /// </summary>
    static GameObject Prefab(string name, params Type[] components)
    {
        return GameObject.CreatePrefab(name, components);
    }

    /// <summary>
    /// Must run once before any command, as Program.Main does, because Host.Run looks up the map,
    /// the wand and the menus by name.
    /// </summary>
    public static void Build()
    {
        // Panels
        MapDetail mapDetail = new GameObject("MapDetail", typeof(MapDetail)).GetComponent<MapDetail>();
        mapDetail.locationText = Label(mapDetail.gameObject, "LocationText");
        mapDetail.latLongText = Label(mapDetail.gameObject, "LatLongText");
        mapDetail.currTimeText = Label(mapDetail.gameObject, "CurrTimeText");
        mapDetail.weatherText = Label(mapDetail.gameObject, "WeatherText");
        mapDetail.windText = Label(mapDetail.gameObject, "WindText");
        // The weather and time-zone services' stand-in on this machine (stubs/WeatherServer)
        mapDetail.weatherQueryBase = "http://127.0.0.1:8089/data/2.5/weather?";
        mapDetail.timeZoneQueryBase = "http://127.0.0.1:8089/maps/api/timezone/json?";

        // These labels carry a Selected prefix, and the aircraft marker's labels a Detail prefix,
        // so Show's list of all Texts by name tells the two panels apart.
        SelectedAircraftDetail selected = new GameObject("SelectedAircraftDetail", typeof(SelectedAircraftDetail)).GetComponent<SelectedAircraftDetail>();
        selected.callText = Label(selected.gameObject, "SelectedCallText");
        selected.opText = Label(selected.gameObject, "SelectedOpText");
        selected.modelText = Label(selected.gameObject, "SelectedModelText");
        selected.groundspeedText = Label(selected.gameObject, "SelectedSpeedText");
        selected.altText = Label(selected.gameObject, "SelectedAltText");
        selected.latlongText = Label(selected.gameObject, "SelectedLatLongText");
        selected.fromText = Label(selected.gameObject, "SelectedFromText");
        selected.toText = Label(selected.gameObject, "SelectedToText");

        // Show prints this position and whether the menu is shown; the same menu is handed to
        // MapAircraftMarkers below.
        GameObject help = new GameObject("HelpMenu", typeof(HelpMenu));
        help.transform.position = new Vector3(0, 2, 4);
        // Show prints these Euler angles; Host's "slider" and "dropdown" commands find the
        // children below by these exact names, e.g. "slider ZoomSlider 12" sets ZoomSlider's value
        // to 12.
        GameObject settings = new GameObject("SettingsMenu", typeof(SettingsMenuManager));
        settings.transform.eulerAngles = new Vector3(90, 0, 0);
        Child(settings, "ElevationSlider", typeof(Slider));
        Child(settings, "ZoomSlider", typeof(Slider));
        Child(settings, "MapTypeDropdown", typeof(Dropdown));

        // Prefabs, with blank placeholders for the art
        Material hover = new Material(null) { name = "Hover" };
        // Both materials have a null shader and carry only a name; they become
        // InteractiveAircraft's hover and focus materials.
        Material focus = new Material(null) { name = "Focus" };
        // pathMarker is handed both to InteractiveAircraft and to MapAircraftMarkers below, so
        // both scripts receive the same template.
        GameObject pathMarker = Prefab("FlightPathMarker", typeof(Renderer));
        GameObject pathLine = Prefab("FlightPathLine", typeof(Renderer));
        GameObject airport = Prefab("AirportMarker", typeof(Renderer));

        // The Collider is what lets PointerWand's raycast hit an aircraft marker; Model stays
        // empty here, and Show reads its first child, if any, as the aircraft's model.
        GameObject aircraft = Prefab("AircraftMarker", typeof(Collider));
        GameObject model = Child(aircraft, "Model");
        GameObject callSign = Child(aircraft, "CallSignPanel");
        CallSignPanel callSignPanel = callSign.AddComponent<CallSignPanel>();
        callSignPanel.callSignText = Label(callSign, "CallSignText");
        GameObject detail = Child(aircraft, "DetailPanel");
        DetailPanel detailPanel = detail.AddComponent<DetailPanel>();
        detailPanel.callText = Label(detail, "DetailCallText");
        detailPanel.opText = Label(detail, "DetailOpText");
        detailPanel.modelText = Label(detail, "DetailModelText");
        detailPanel.regText = Label(detail, "DetailRegText");
        detailPanel.groundspeedText = Label(detail, "DetailSpeedText");
        detailPanel.altText = Label(detail, "DetailAltText");
        detailPanel.latText = Label(detail, "DetailLatText");
        detailPanel.longText = Label(detail, "DetailLongText");
        detailPanel.fromText = Label(detail, "DetailFromText");
        detailPanel.toText = Label(detail, "DetailToText");
        // Added after the children exist so each field can point at them; Show reads
        // aircraftModel, callSignPanel and focus from this component.
        InteractiveAircraft interactive = aircraft.AddComponent<InteractiveAircraft>();
        interactive.hoverMaterial = hover;
        interactive.focusMaterial = focus;
        interactive.aircraftModel = model;
        interactive.flightPathMarker = pathMarker;
        interactive.flightPathLine = pathLine;
        interactive.detailPanel = detailPanel;
        interactive.callSignPanel = callSignPanel;
        // One template per make, each holding only a Renderer; Show prints the model's name with
        // "(Clone)" removed, so it reads e.g. "Boeing".
        interactive.boeingAircraft = Prefab("Boeing", typeof(Renderer));
        interactive.airbusAircraft = Prefab("Airbus", typeof(Renderer));
        interactive.cessnaAircraft = Prefab("Cessna", typeof(Renderer));
        interactive.beechAircraft = Prefab("Beech", typeof(Renderer));
        interactive.embraerAircraft = Prefab("Embraer", typeof(Renderer));
        interactive.eurocopterAircraft = Prefab("Eurocopter", typeof(Renderer));

        // The map
        GameObject mapObject = new GameObject("Map", typeof(OnlineMaps), typeof(OnlineMapsTileSetControl), typeof(PositionMap));
        // Longitude comes first, then latitude, so Show's header reports the centre as -122.2000,
        // 37.6000 until the map is moved.
        mapObject.GetComponent<OnlineMaps>().SetPosition(-122.2, 37.6);
        mapObject.AddComponent<MapAirportMarkers>().airportMarker = airport;
        MapAircraftMarkers markers = mapObject.AddComponent<MapAircraftMarkers>();
        markers.mapDetail = mapDetail;
        markers.aircraftDetail = selected;
        markers.helpMenu = help.GetComponent<HelpMenu>();
        markers.aircraftMarker = aircraft;
        markers.flightPathMarker = pathMarker;
        mapObject.AddComponent<SettingsManager>();
        mapObject.AddComponent<InterceptMapInput>();

        new GameObject("Input", typeof(AudioSource), typeof(TestInputBroadcaster), typeof(EndGame));

        // The AR rig
        ZaldeVikCamera camera = new GameObject("Camera", typeof(Camera), typeof(ZaldeVikCamera)).GetComponent<ZaldeVikCamera>();
        // PointerWand derives from ZaldeVikWand, the component WandInputBroadcaster's Awake looks
        // up on its own object, so all three wand scripts must share this object.
        GameObject wand = new GameObject("Wand", typeof(PointerWand), typeof(Selector), typeof(WandInputBroadcaster));
        // Euler(-90, 0, 0) turns the forward axis straight up (+y), the same idle aim that Host's
        // "wand point none" restores.
        wand.transform.position = new Vector3(0, 8, -4);
        wand.transform.rotation = Quaternion.Euler(-90, 0, 0);
        ZaldeVikPlayer player = new GameObject("Player").AddComponent<ZaldeVikPlayer>();
        player.m_PlayerCamera = camera;
        player.m_Wand = wand.GetComponent<PointerWand>();
    }
}
