// Stand-in for the Online Maps asset: a map renderer's geometry (Web Mercator, 256-pixel tiles),
// its 2D and 3D markers, and the controls that the scripts call. It draws no tiles.
using System;
using System.Collections.Generic;
using UnityEngine;

public class OnlineMaps : MonoBehaviour
{
    public static OnlineMaps instance;

    public int tilesetWidth = 1024;
    public int tilesetHeight = 1024;
    public string mapType = "arcgis.worldimagery";
    public event Action OnUpdateLate;

    /// <summary>The 2D marker under the mouse, or null.</summary>
    public OnlineMapsMarker tooltipMarker;

    private double longitude;
    private double latitude;
    private int _zoom = 10;
    private readonly List<OnlineMapsMarker> markers = new List<OnlineMapsMarker>();

    private void Awake()
    {
        instance = this;
    }

    public int zoom
    {
        get { return _zoom; }
        set
        {
            _zoom = Math.Clamp(value, 1, 20);
            UpdateMarkers();
        }
    }

    public void GetPosition(out double lng, out double lat)
    {
        lng = longitude;
        lat = latitude;
    }

    public void SetPosition(double lng, double lat)
    {
        longitude = lng;
        latitude = lat;
        UpdateMarkers();
    }

    private void UpdateMarkers()
    {
        OnlineMapsTileSetControl control = GetComponent<OnlineMapsTileSetControl>();
        if (control != null)
        {
            control.UpdateMarkers();
        }
    }

    /// <summary>Pixel coordinates of a point at the current zoom, from the world's top-left.</summary>
    public void LngLatToPixel(double lng, double lat, out double px, out double py)
    {
        double size = 256 * Math.Pow(2, _zoom);
        double sin = Math.Sin(lat * Math.PI / 180);
        px = (lng + 180) / 360 * size;
        py = (0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI)) * size;
    }

    public Vector2 PixelToLngLat(double px, double py)
    {
        double size = 256 * Math.Pow(2, _zoom);
        double lat = 90 - 360 * Math.Atan(Math.Exp((py / size - 0.5) * 2 * Math.PI)) / Math.PI;
        return new Vector2((float)(px / size * 360 - 180), (float)lat);
    }

    /// <summary>Pixel of the top-left corner of the tileset.</summary>
    public void GetTopLeftPixel(out double px, out double py)
    {
        LngLatToPixel(longitude, latitude, out px, out py);
        px -= tilesetWidth / 2.0;
        py -= tilesetHeight / 2.0;
    }

    public Vector2 topLeftPosition
    {
        get
        {
            GetTopLeftPixel(out double px, out double py);
            return PixelToLngLat(px, py);
        }
    }

    public Vector2 bottomRightPosition
    {
        get
        {
            GetTopLeftPixel(out double px, out double py);
            return PixelToLngLat(px + tilesetWidth, py + tilesetHeight);
        }
    }

    public OnlineMapsMarker AddMarker(Vector2 position, string label)
    {
        OnlineMapsMarker marker = new OnlineMapsMarker { position = position, label = label };
        markers.Add(marker);
        return marker;
    }

    private void LateUpdate()
    {
        tooltipMarker = null;
        OnlineMapsControlBase control = GetComponent<OnlineMapsControlBase>();
        foreach (OnlineMapsMarker marker in markers)
        {
            Vector2 p = control.GetScreenPosition(marker.position);
            float dx = Input.mousePosition.x - p.x;
            float dy = Input.mousePosition.y - p.y;
            if (Math.Abs(dx) <= marker.width / 2f && dy >= 0 && dy <= marker.height)
            {
                tooltipMarker = marker;
            }
        }
        if (OnUpdateLate != null)
        {
            OnUpdateLate();
        }
    }
}

public class OnlineMapsControlBase : MonoBehaviour
{
    public static OnlineMapsControlBase instance;

    protected OnlineMaps map
    {
        get { return GetComponent<OnlineMaps>(); }
    }

    private void Awake()
    {
        instance = this;
    }

    public void Zoom(int delta)
    {
        map.zoom += delta;
    }

    /// <summary>Moves the centre by x of the view's width east and y of its height north.</summary>
    public void MoveMap(float x, float y)
    {
        map.GetPosition(out double lng, out double lat);
        map.LngLatToPixel(lng, lat, out double px, out double py);
        Vector2 centre = map.PixelToLngLat(px + x * map.tilesetWidth, py - y * map.tilesetHeight);
        map.SetPosition(centre.x, centre.y);
    }

    /// <summary>Zooms while the point under the screen position stays under it.</summary>
    public void ZoomOnPoint(int delta, Vector2 screenPoint)
    {
        map.GetTopLeftPixel(out double px, out double py);
        Vector2 point = map.PixelToLngLat(px + screenPoint.x, py + map.tilesetHeight - screenPoint.y);
        map.zoom += delta;
        map.LngLatToPixel(point.x, point.y, out px, out py);
        Vector2 centre = map.PixelToLngLat(px - screenPoint.x + map.tilesetWidth / 2.0, py + screenPoint.y - map.tilesetHeight / 2.0);
        map.SetPosition(centre.x, centre.y);
    }

    /// <summary>In the map's own pixels from its bottom-left corner.</summary>
    public Vector2 GetScreenPosition(Vector2 lngLat)
    {
        map.GetTopLeftPixel(out double left, out double top);
        map.LngLatToPixel(lngLat.x, lngLat.y, out double px, out double py);
        return new Vector2((float)(px - left), (float)(top + map.tilesetHeight - py));
    }
}

public class OnlineMapsTileSetControl : OnlineMapsControlBase
{
    public static new OnlineMapsTileSetControl instance
    {
        get { return OnlineMapsControlBase.instance as OnlineMapsTileSetControl; }
    }

    public float elevationScale = 1;
    public event Action OnSmoothZoomBegin;
    public event Action OnSmoothZoomProcess;

    private readonly List<OnlineMapsMarker3D> markers = new List<OnlineMapsMarker3D>();
    private bool smoothZoom;
    private float lastDistance;

    /// <summary>A copy, so callers may remove markers while they loop over it.</summary>
    public OnlineMapsMarker3D[] markers3D
    {
        get { return markers.ToArray(); }
    }

    /// <summary>
    /// Clones the prefab as a child of the map at the point's tileset pixel: local x is pixels
    /// from the left edge, local z minus the pixels from the top edge.
    /// </summary>
    public OnlineMapsMarker3D AddMarker3D(Vector3 lngLatAlt, GameObject prefab, float scale, int id)
    {
        GameObject go = Instantiate(prefab);
        go.transform.parent = transform;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one * scale;
        OnlineMapsMarker3D marker = new OnlineMapsMarker3D { transform = go.transform, id = id, control = this };
        markers.Add(marker);
        marker.SetPosition(lngLatAlt.x, lngLatAlt.y, lngLatAlt.z);
        return marker;
    }

    public void RemoveMarker3D(OnlineMapsMarker3D marker)
    {
        markers.Remove(marker);
        OnlineMapsUtils.DestroyImmediate(marker.transform.gameObject);
    }

    /// <summary>Places the markers again after the map zooms or moves.</summary>
    internal void UpdateMarkers()
    {
        foreach (OnlineMapsMarker3D marker in markers)
        {
            marker.Place();
        }
    }

    internal Vector3 LocalPosition(double lng, double lat)
    {
        map.GetTopLeftPixel(out double left, out double top);
        map.LngLatToPixel(lng, lat, out double px, out double py);
        return new Vector3((float)(px - left), 0, (float)(top - py));
    }

    internal bool InView(double lng, double lat)
    {
        Vector2 topLeft = map.topLeftPosition;
        Vector2 bottomRight = map.bottomRightPosition;
        return lng >= topLeft.x && lng <= bottomRight.x && lat <= topLeft.y && lat >= bottomRight.y;
    }

    internal int zoom
    {
        get { return map.zoom; }
    }

    /// <summary>Two touches pinch: the map's transform is scaled by the change in their distance.</summary>
    private void Update()
    {
        if (Input.touchCount < 2)
        {
            smoothZoom = false;
            return;
        }
        float distance = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
        if (!smoothZoom)
        {
            smoothZoom = true;
            if (OnSmoothZoomBegin != null)
            {
                OnSmoothZoomBegin();
            }
        }
        else
        {
            transform.localScale *= distance / lastDistance;
            if (OnSmoothZoomProcess != null)
            {
                OnSmoothZoomProcess();
            }
        }
        lastDistance = distance;
    }
}

public class OnlineMapsMarker3D
{
    public Transform transform;
    public int id;
    public object metadata;
    public OnlineMapsRange range;
    internal OnlineMapsTileSetControl control;
    private double longitude;
    private double latitude;

    /// <summary>Inside the map's current bounds.</summary>
    public bool inMapView
    {
        get { return control.InView(longitude, latitude); }
    }

    public void SetPosition(double lng, double lat, double alt)
    {
        longitude = lng;
        latitude = lat;
        Place();
    }

    /// <summary>A marker outside its zoom range is hidden.</summary>
    internal void Place()
    {
        if (transform == null)
        {
            return;
        }
        transform.localPosition = control.LocalPosition(longitude, latitude);
        transform.gameObject.SetActive(range == null || (control.zoom >= range.min && control.zoom <= range.max));
    }
}

public class OnlineMapsMarkerBase
{
    public Vector2 position;
    public string label;
}

public class OnlineMapsMarker : OnlineMapsMarkerBase
{
    public int width = 32;
    public int height = 32;
    public Action<OnlineMapsMarkerBase> OnDrawTooltip;
}

public class OnlineMapsRange
{
    public int min;
    public int max;
    public int minLimit;
    public int maxLimit;

    public OnlineMapsRange(int min, int max, int minLimit, int maxLimit)
    {
        this.min = min;
        this.max = max;
        this.minLimit = minLimit;
        this.maxLimit = maxLimit;
    }
}

public static class OnlineMapsUtils
{
    const double EarthRadius = 6371;

    /// <summary>The distance in km east-west and north-south.</summary>
    public static Vector2 DistanceBetweenPoints(Vector2 point1, Vector2 point2)
    {
        double meanLat = (point1.y + point2.y) / 2 * Math.PI / 180;
        double dx = Math.Abs(point1.x - point2.x) * Math.PI / 180 * EarthRadius * Math.Cos(meanLat);
        double dy = Math.Abs(point1.y - point2.y) * Math.PI / 180 * EarthRadius;
        return new Vector2((float)dx, (float)dy);
    }

    public static void DestroyImmediate(UnityEngine.Object obj)
    {
        UnityEngine.Object.DestroyImmediate(obj);
    }
}
