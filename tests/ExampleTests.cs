using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ExampleTests
{
    public ExampleTests()
    {
        EngineLoop.Clear();
        ExampleScene.Build();
    }

    static void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            Host.Run(line, TextWriter.Null);
        }
    }

    /// <summary>
    /// GameObject.Find skips inactive and destroyed objects, so null here means the aircraft is
    /// gone or hidden; tests assert removal with it.
    /// </summary>
    static InteractiveAircraft Aircraft(string id)
    {
        GameObject marker = GameObject.Find(id);
        return marker == null ? null : marker.GetComponent<InteractiveAircraft>();
    }

    static string ModelMaterial(InteractiveAircraft aircraft)
    {
        return aircraft.aircraftModel.GetComponentInChildren<Renderer>().material.name;
    }

    static string Shown(string textName)
    {
        // Throws a NullReferenceException, not null, when the named object is missing or inactive.
        return GameObject.Find(textName).GetComponent<Text>().text;
    }

    static OnlineMapsMarker3D[] PathMarkers()
    {
        return OnlineMapsTileSetControl.instance.markers3D.Where(m => m.transform.name.StartsWith("flightpathmarker")).ToArray();
    }

    [Fact]
    public void OfflinePlaybackPlacesAddsAndRemovesAircraft()
    {
        Run("frames 20");

        Vector2 screen = OnlineMapsControlBase.instance.GetScreenPosition(new Vector2(-122.4f, 37.7f));
        Vector3 local = Aircraft("10001").transform.localPosition;
        // Expects local x equal to the map's screen x for longitude -122.4, latitude 37.7, local y
        // 0 and local z equal to screen y minus 1024, within 0.01.
        Assert.True(Vector3.Distance(new Vector3(screen.x, 0, screen.y - 1024), local) < 0.01f, local.ToString());
        string[] ids = { "10001", "10002", "10003", "10004" };
        Assert.Equal(new[] { "Boeing(Clone)", "Airbus(Clone)", "Cessna(Clone)", "Embraer(Clone)" },
            ids.Select(id => Aircraft(id).aircraftModel.transform.GetChild(0).name));
        Assert.Equal(new[] { "UAL123", "DAL456", "unknown", "SKW789" },
            ids.Select(id => Aircraft(id).callSignPanel.callSignText.text));

        // Sixty frames in all: the fourth aircraft should be removed and a fifth added, while four
        // airport markers remain.
        Run("frames 40");
        Assert.Null(Aircraft("10004"));
        Assert.Equal("JZA321", Aircraft("10005").callSignPanel.callSignText.text);
        Assert.Equal(4, OnlineMapsTileSetControl.instance.markers3D.Count(m => m.transform.name.StartsWith("airport_")));
    }

    [Fact]
    public void AircraftMovesAlongItsHeadingBetweenDataLines()
    {
        Run("frames 20");
        Vector3 start = Aircraft("10001").transform.position;
        Run("frames 10");
        Vector3 moved = Aircraft("10001").transform.position - start;

        Assert.True(moved.magnitude > 0);
        // Only the direction is checked: heading 135 turns forward into about (0.707, 0, -0.707),
        // and the normalized movement must be within 0.001 of it.
        Assert.True(Vector3.Distance(Quaternion.Euler(0, 135, 0) * Vector3.forward, moved.normalized) < 1e-3f);
    }

    [Fact]
    public void WandHoversSelectsAndDeselectsAnAircraft()
    {
        Run("frames 20", "wand point 10001");
        InteractiveAircraft aircraft = Aircraft("10001");
        Assert.Equal("Hover", ModelMaterial(aircraft));
        Assert.True(aircraft.callSignPanel.gameObject.activeSelf);

        Run("wand trigger 1");
        Assert.Equal("Focus", ModelMaterial(aircraft));
        Assert.NotEmpty(PathMarkers());
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("FlightPathLine"));
        Assert.Equal("UAL123", Shown("SelectedCallText"));
        Assert.Equal("280 kts", Shown("SelectedSpeedText"));
        Assert.Equal("8000 ft", Shown("SelectedAltText"));

        // Releasing the trigger, pointing at nothing and pulling it again should drop focus; the
        // selected call-sign text is then no longer found by name.
        Run("wand trigger 0", "wand point none", "wand trigger 1");
        Assert.False(aircraft.focus);
        Assert.Equal("AircraftDefault", ModelMaterial(aircraft));
        Assert.Empty(PathMarkers());
        Assert.Empty(GameObject.FindGameObjectsWithTag("FlightPathLine"));
        Assert.Null(GameObject.Find("SelectedCallText"));
    }

    [Fact]
    public void KeysSelectZoomAndPanTheMap()
    {
        OnlineMaps map = OnlineMaps.instance;
        Run("frames 20", "button Right Shoulder");
        Assert.Single(new[] { "10001", "10002", "10003", "10004" }, id => Aircraft(id).focus);
        Run("button Cancel");
        Assert.DoesNotContain(new[] { "10001", "10002", "10003", "10004" }, id => Aircraft(id).focus);

        Run("key Alpha1");
        Assert.Equal(12, map.zoom);
        Run("key Alpha2");
        Assert.Equal(11, map.zoom);

        Run("wand point 10001", "wand trigger 1", "wand trigger 0");
        GameObject[] path = PathMarkers().Select(m => m.transform.gameObject).ToArray();
        Run("axis Horizontal 0.1");
        map.GetPosition(out double lng, out double lat);
        Assert.True(lng > -122.2);
        // These are the marker objects from before the pan; the overloaded == makes a destroyed
        // GameObject equal null, so every old marker must be gone while the same number of markers
        // exists again.
        Assert.All(path, marker => Assert.True(marker == null));
        Assert.Equal(path.Length, PathMarkers().Length);
    }

    [Fact]
    public void HelpKeyTogglesTheMenuAndEscapeQuits()
    {
        HelpMenu help = GameObject.Find("HelpMenu").GetComponent<HelpMenu>();
        Run("key H");
        Assert.False(help.isVisible);
        Run("key H");
        Assert.True(help.isVisible);

        Run("key Escape");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void SettingsSetZoomElevationAndMapType()
    {
        Run("frames 1", "slider ZoomSlider 1.3", "slider ElevationSlider 0.37", "dropdown MapTypeDropdown 1");

        Assert.Equal(13, OnlineMaps.instance.zoom);
        Assert.Equal(4, OnlineMapsTileSetControl.instance.elevationScale);
        Assert.Equal("arcgis.worldstreetmap", OnlineMaps.instance.mapType);
    }

    [Fact]
    public void HelpMenuSlidesAwayAfterFifteenSeconds()
    {
        HelpMenu help = GameObject.Find("HelpMenu").GetComponent<HelpMenu>();
        // After 740 frames the menu must still show; after 1040 it must be hidden and moved left
        // of x -19.9.
        Run("frames 740");
        Assert.True(help.isVisible);
        Run("frames 300");
        Assert.False(help.isVisible);
        Assert.True(help.transform.position.x < -19.9f);
    }

    [Fact]
    public void MapDetailShowsTheNearestPlacesWeatherAndLocalTime()
    {
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        HttpListener server = WeatherServer.Start(port);
        try
        {
            MapDetail detail = GameObject.Find("MapDetail").GetComponent<MapDetail>();
            detail.weatherQueryBase = "http://127.0.0.1:" + port + "/data/2.5/weather?";
            detail.timeZoneQueryBase = "http://127.0.0.1:" + port + "/maps/api/timezone/json?";
            TimeZoneInfo pacific = TimeZoneInfo.FindSystemTimeZoneById("America/Los_Angeles");
            string zone = pacific.IsDaylightSavingTime(DateTime.UtcNow) ? pacific.DaylightName : pacific.StandardName;
            // Replies are produced on another thread, so frames are stepped with 10 ms pauses, up
            // to 1000 times, until the wind text is set and the time text ends with the zone name.
            for (int i = 0; i < 1000 && (Shown("WindText") == null || !Shown("CurrTimeText").EndsWith(zone)); i++)
            {
                EngineLoop.RunFrame();
                Thread.Sleep(10);
            }

            Assert.Equal("San Mateo", Shown("LocationText"));
            Assert.Equal("63°F Clear, 68% humidity", Shown("WeatherText"));
            Assert.Equal("8 mph winds, 14 mph gusts", Shown("WindText"));
            Assert.EndsWith(" " + zone, Shown("CurrTimeText"));
        }
        finally
        {
            server.Stop();
        }
    }
}
