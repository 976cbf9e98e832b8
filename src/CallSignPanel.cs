using UnityEngine;
using UnityEngine.UI;

// This script is for the panel that sits above and aircraft it updates the
// call sign of the aircraft.
public class CallSignPanel : MonoBehaviour
{
    public Text callSignText;

    // Start is called before the first frame update
    void Start()
    {
        if (callSignText == null)
        {
            Debug.LogError("Please assign a valid text object to the call sign panel for this aircraft");
        }
    }

    /// <summary>
    /// A null or empty call sign shows "unknown" instead of a blank label.
    /// </summary>
    public void UpdateText(string callsign)
    {
        if (callSignText != null)
        {
            callSignText.text = callsign;
            if (string.IsNullOrEmpty(callsign))
            {
                callSignText.text = "unknown";
            }
        }
    }
}
