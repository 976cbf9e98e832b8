/*
 * Adds a "Hello World" marker at (0, 0), turns off its standard tooltip with an empty draw
 * delegate, and replaces it with a prefab on a uGUI canvas. After each map update, OnUpdateLate
 * checks whether the map's tooltip marker is this marker. If it is, it creates the tooltip the
 * first time, then moves it and sets its text. Once the marker loses hover, it destroys the
 * tooltip.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SylaRa.OnlineMapsExamples
{
    [AddComponentMenu("SylaRa/Online Maps/Examples (API Usage)/uGUICustomTooltipExample")]
    public class uGUICustomTooltipExample : MonoBehaviour
    {
        public GameObject tooltipPrefab;
        public Canvas container;

        private OnlineMapsMarker marker;
        private GameObject tooltip;

        private void Start()
        {
            // Adds a new marker
            marker = OnlineMaps.instance.AddMarker(Vector2.zero, "Hello World");

            //Disables the standard tooltip
            marker.OnDrawTooltip = delegate(OnlineMapsMarkerBase m) { };

            OnlineMaps.instance.OnUpdateLate += OnUpdateLate;
        }

        private void OnUpdateLate()
        {
            if (OnlineMaps.instance.tooltipMarker == marker)
            {
                if (tooltip == null)
                {
                    tooltip = Instantiate(tooltipPrefab);
                    tooltip.transform.SetParent(container.transform);
                }

                Vector2 p = OnlineMapsControlBase.instance.GetScreenPosition(marker.position);
                // The marker height is added as a screen-space offset, so the tooltip sits above
                // the marker's anchor point.
                p.y += marker.height;

                Vector2 localPoint;
                // A null camera is what Unity expects for a Screen Space Overlay canvas, so this
                // positioning assumes that canvas mode.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(container.transform as RectTransform, p, null, out localPoint);
                tooltip.transform.localPosition = localPoint;
                tooltip.GetComponentInChildren<Text>().text = marker.label;

            }
            else if (tooltip != null)
            {
                OnlineMapsUtils.DestroyImmediate(tooltip);
                // Clearing the field makes the next hover instantiate a fresh tooltip.
                tooltip = null;
            }
        }
    }
}
