using UnityEngine;

// This script is the json response for the time zone query.

[System.Serializable]
public class TimeZoneQueryResponse
{
    /// <summary>
    /// Both offsets are read only for logging; the shown time comes from timeZoneId.
    /// </summary>
    public int dstOffset;                                       // daylight savings in seconds
    public int rawOffset;                                       // time zone offset in seconds from utc
    public string status;                                       // status of request (error/complete)
    /// <summary>
    /// Must be an id the runtime's time-zone lookup recognizes.
    /// </summary>
    public string timeZoneId;                                   // eg: "America/Los_Angeles" for use with FindSystemTimeZoneById
    public string timeZoneName;                                 // eg: "Pacific Daylight Time"
}
