/*
 * Fills the selected aircraft's panel from an Aircraft record. Coordinates are rounded to four
 * decimals and joined with a slash. Call sign and operator are shown whole with their own
 * fallbacks, and the other fields are capped at maxTextLength characters with "-" for empty
 * values. Speed and altitude get " kts" and " ft" before truncation, so the suffix counts toward
 * the 15-character limit.
 */
using UnityEngine;
using UnityEngine.UI;

// This script updates the details panel for the selected aircraft
public class SelectedAircraftDetail : MonoBehaviour
{
    public Text callText;
    public Text opText;
    public Text modelText;
    public Text groundspeedText;
    public Text altText;
    public Text latlongText;
    public Text fromText;
    public Text toText;
    private int maxTextLength = 15;

    public void UpdateText(Aircraft acMetadata)
    {
        // A null record leaves every text as it was.
        if (acMetadata != null)
        {
            UpdateLatLong(acMetadata.Lat, acMetadata.Long);
            SetTitle(callText, acMetadata.Call);
            // The operator falls back to "-" rather than to the call-sign fallback.
            SetTitle(opText, acMetadata.Op, "-");
            SetText(modelText, acMetadata.Mdl);
            SetText(groundspeedText, acMetadata.Spd.ToString() + " kts");
            SetText(altText, acMetadata.Alt.ToString() + " ft");
            SetText(fromText, acMetadata.From);
            SetText(toText, acMetadata.To);
        }
    }

    void UpdateLatLong(float lat, float lng)
    {
        // Four-decimal rounding: 37.123456 becomes 371234.56 when multiplied, 371235 when rounded
        // and 37.1235 when divided back.
        string latLongString = Mathf.Round(lat * 10000) / 10000 + "/" + Mathf.Round(lng * 10000) / 10000;
        SetText(latlongText, latLongString);
    }

    void SetTitle(Text textObject, string textString, string fallback = "unknown call sign")
    {
        // Falls back to the given text, "unknown call sign" unless told otherwise, and is never
        // truncated.
        string title = string.IsNullOrEmpty(textString) ? fallback : textString;

        if (textObject != null)
        {
            textObject.text = title;
        }
    }

    void SetText(Text textObject, string textString)
    {
        string trunc = TruncateString(textString, maxTextLength);

        if (textObject != null)
        {
            textObject.text = trunc;
        }
        else
        {
            Debug.Log("Could not update detail text for " + textObject);
        }
    }

    public string TruncateString(string value, int maxLength)
    {
        if (string.IsNullOrEmpty(value))
        {
            // Empty fields show a dash, which is under the limit and so reaches the text
            // unchanged.
            return "-";
        }

        if (value.Length > maxLength)
        {
            // Keeps the first maxLength characters and adds " ...", so the result is 19 characters
            // long when maxLength is 15.
            return value.Substring(0, maxLength) + " ...";
        }

        return value;
    }
}
