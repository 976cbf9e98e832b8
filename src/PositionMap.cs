using UnityEngine;

// This class centers the map on the scene such that the center of the map
// is at the origin.
public class PositionMap : MonoBehaviour
{
    private float scale = 0.01f;
    private int pixelWidth = 1024;
    private int pixelHeight = 1024;
    private float offset;
    private Vector3 position;
    private OnlineMaps map;

    // Start is called before the first frame update
    void Start()
    {
        map = GetComponent<OnlineMaps>();
        if (map != null)
        {
            pixelWidth = map.tilesetWidth;
            pixelHeight = map.tilesetHeight;
        }

        // The same scale feeds the offset below, so the map's world size and its centring stay
        // consistent.
        transform.localScale = scale * Vector3.one;
        // Half the scaled width on x, e.g. 1024 * 0.01 * 0.5 = 5.12 units, and half the scaled
        // height on z.
        offset = pixelWidth * scale * 0.5f;
        position = new Vector3(-offset, 0, pixelHeight * scale * 0.5f);
        transform.position = position;
    }
}
