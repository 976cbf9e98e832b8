using UnityEngine;

namespace SylaRa.OnlineMapsExamples
{
    /// <summary>
    /// Rescales the map transform during pinch zoom and converts each factor of 2 in scale into one
    /// map zoom level.
    /// </summary>
    [AddComponentMenu("SylaRa/Online Maps/Examples (API Usage)/UpdateZoomOnSmoothZoomProcessExample")]
    public class UpdateZoomOnSmoothZoomProcessExample : MonoBehaviour
    {
        private Vector3 originalPosition;

        private void Start()
        {
            OnlineMapsTileSetControl.instance.OnSmoothZoomBegin += OnSmoothZoomBegin;   //Called when is started smooth zoom.
            OnlineMapsTileSetControl.instance.OnSmoothZoomProcess += OnSmoothZoomProcess;   //Called on each frame of smooth zoom.
        }

        //Called when is started smooth zoom.
        private void OnSmoothZoomBegin()
        {
            // The scaling below is done relative to this position captured at gesture start.
            originalPosition = OnlineMapsTileSetControl.instance.transform.position;
        }


        //Called on each frame of smooth zoom.
        private void OnSmoothZoomProcess()
        {
            //Get map transformation.
            Transform t = OnlineMapsTileSetControl.instance.transform;

            //Get the position of the fingers.
            Vector2 p1 = Input.GetTouch(0).position;
            // Assumes at least two touches are active while smooth zoom runs.
            Vector2 p2 = Input.GetTouch(1).position;

            //Get center points between fingers.
            Vector2 c = Vector2.Lerp(p1, p2, 0.5f);

            //Update zoom
            while (t.localScale.x > 2 || t.localScale.x < 0.5)
            {
                // Keeps local scale within [0.5, 2]. For example, scale 4.5 takes two zoom-ins, to
                // 2.25 and then 1.125.
                if (t.localScale.x > 2)
                {
                    OnlineMapsControlBase.instance.ZoomOnPoint(1, c);
                    // Halves the offset from the start position to match the halved scale, so an
                    // offset of 10 becomes 5.
                    t.position = (t.position - originalPosition) / 2 + originalPosition;
                    t.localScale /= 2;
                }
                else if (t.localScale.x < 0.5f)
                {
                    OnlineMapsControlBase.instance.ZoomOnPoint(-1, c);
                    // Doubles the offset to match the doubled scale, so an offset of 5 becomes 10.
                    t.position = (t.position - originalPosition) * 2 + originalPosition;
                    t.localScale *= 2;
                }
            }
        }
    }
}
