/*
 * Fills one aircraft's detail panel from an Aircraft record. Call sign and operator go through
 * SetTitle, which shows "N/A" for empty values and never shortens them. Every other field goes
 * through SetText, which passes the value through TruncateString before writing it.
 */
using UnityEngine;
using UnityEngine.UI;

// This script updates the details panel for each aircraft
public class DetailPanel : MonoBehaviour
{
    public Text callText;
    public Text opText;
    public Text modelText;
    public Text regText;
    public Text groundspeedText;
    public Text altText;
    public Text latText;
    public Text longText;
    public Text fromText;
    public Text toText;
    /// <summary>
    /// SetText cuts any longer value to this many characters, so a 17-character registration keeps
    /// its first 15 characters plus " ...".
    /// </summary>
    private int maxTextLength = 15;

    void Start()
    {

    }

    public void UpdateDetailPanel(Aircraft acMetadata)
    {
        // A null record leaves every text on the panel as it was.
        if (acMetadata != null)
        {
            SetTitle(callText, acMetadata.Call);
            SetTitle(opText, acMetadata.Op);
            SetText(modelText, acMetadata.Mdl);
            SetText(regText, acMetadata.Reg);
            SetText(groundspeedText, acMetadata.Spd.ToString());
            SetText(latText, acMetadata.Lat.ToString());
            SetText(longText, acMetadata.Long.ToString());
            SetText(altText, acMetadata.Alt.ToString());
            SetText(fromText, acMetadata.From);
            SetText(toText, acMetadata.To);
        }
    }

    void SetTitle(Text textObject, string textString)
    {
        string title = string.IsNullOrEmpty(textString) ? "N/A" : textString;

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
            // Null and empty values show "unavailable" instead of being cut.
            return "unavailable";
        }

        if (value.Length > maxLength)
        {
            // The result is maxLength plus 4 characters long, e.g. 19 when called with 15.
            return value.Substring(0, maxLength) + " ...";
        }

        return value;
    }
}
