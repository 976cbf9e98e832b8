using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

// This script updates the weather and timezone fields based on the latitude and longitude
// of a map position.

public class MapDetail : MonoBehaviour
{
    public Text locationText;
    public Text latLongText;
    public Text currTimeText;
    public Text weatherText;
    public Text windText;

    WWW wwwTimeZone;                                    // www var for creating www calls to timezone api
    WWW wwwWeather;                                     // www var for creating www calls to weather api
    IEnumerator timeZoneQueryCoroutine;                 // coroutine that will query time zone api
    IEnumerator weatherQueryCoroutine;                  // coroutine that will query weather api
    private bool wwwTimeZoneReady = true;               // www is ready for a request
    private bool wwwWeatherReady = true;                // www is ready for a request
    WeatherQueryResponse weatherResult;                 // weather API json response
    TimeZoneQueryResponse timeZoneResult;               // tmeZone API json response
    public string weatherQueryBase = "http://api.openweathermap.org/data/2.5/weather?";
    private string weatherQueryKey = "&units=imperial&appid=YOUR_OPENWEATHERMAP_APP_ID";
    public string timeZoneQueryBase = "https://maps.googleapis.com/maps/api/timezone/json?";
    private string timeZoneQueryKey = "&key=YOUR_GOOGLE_API_KEY";
    private string currQuery = "";

    /// <summary>
    /// Refreshes the coordinate label and starts the weather and time-zone updates for the same
    /// position.
    /// </summary>
    public void OnUpdateMapDetail(float lat, float lng)
    {
        UpdateLatLong(lat, lng);
        OnUpdateWeather(lat, lng);
        OnUpdateTimeZone(lat, lng);
    }

    // Called when weather API query is completed
    void UpdateWeatherText(WeatherQueryResponse res)
    {
        // Update location text box
        if (res.name != null)
        {
            SetText(locationText, res.name);
        }

        // Update current weather text box
        if (res.weather.Length >= 1)
        {
            // Temperature + primary condition + humidity
            string wxString = Mathf.Round(res.main.temp) + "°F " 
                + res.weather[0].main + ", "
                + res.main.humidity + "% humidity";

            SetText(weatherText, wxString);
        }

        // Update wind text box
        if (res.wind != null)
        {
            // Wind speed + wind gusts
            string windString = res.wind.speed + " mph winds, "
                + res.wind.gust + " mph gusts";

            SetText(windText, windString);
        }
    }

    // Called when WWW call is completed to get weather info
    IEnumerator UpdateWeather(string query, float lat, float lng)
    {
        // Cleared for the length of the request so OnUpdateWeather starts no second request while
        // one is in flight.
        wwwWeatherReady = false;

        // Create the API call to get weather info
        wwwWeather = new WWW(query);
        yield return wwwWeather;

        // Update the weather text fields
        if (string.IsNullOrEmpty(wwwWeather.error))
        {
            weatherResult = JsonUtility.FromJson<WeatherQueryResponse>(wwwWeather.text);
            UpdateWeatherText(weatherResult);
        }
        else
        {
            Debug.LogWarning("wwwWeather request returned an error");
        }

        // Restored after an error too, so a later OnUpdateWeather can ask again.
        wwwWeatherReady = true;
    }
    
    /// <summary>
    /// The query string is rebuilt on every call, but it is sent only when no earlier request is
    /// pending; otherwise this position is dropped, not queued.
    /// </summary>
    void OnUpdateWeather(float lat, float lng)
    {
        // Build the api query
        currQuery = weatherQueryBase + "lat=" + lat + "&lon=" + lng + weatherQueryKey;

        // Start a new coroutine to GET data
        if (wwwWeatherReady)
        {
            // The coroutine is kept in a field so it can be referred to later, for example to stop
            // it.
            weatherQueryCoroutine = UpdateWeather(currQuery, lat, lng);
            StartCoroutine(weatherQueryCoroutine);
        }
    }
    
    void SetTimeToUTC()
    {
        // Update the text to the UTC time
        DateTime utcTime = DateTime.UtcNow;
        // Used whenever no zone can be resolved, so the clock always shows something, marked as
        // UTC.
        SetText(currTimeText, utcTime.ToShortTimeString() + " UTC");
    }

    /// <summary>
    /// The id comes from the time-zone response and must be one the runtime's system time-zone
    /// store knows. Otherwise the exceptions below fall back to UTC.
    /// </summary>
    void UpdateTimeText(string timeZoneId, string timeZoneName)
    {
        try
        {
            // Convert utc time to the destination time
            DateTime zoneTimeUTC = DateTime.UtcNow;
            // Throws TimeZoneNotFoundException or InvalidTimeZoneException, both handled below;
            // other exceptions propagate.
            TimeZoneInfo timeZone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
            DateTime zoneTime = TimeZoneInfo.ConvertTimeFromUtc(zoneTimeUTC, timeZone);

            // Update the text
            SetText(currTimeText, zoneTime.ToShortTimeString() + " " + timeZoneName);
        }
        catch (TimeZoneNotFoundException)
        {
            Debug.LogWarning("Unable to find the zone in the registry with id " + timeZoneId);
            SetTimeToUTC();
        }
        catch (InvalidTimeZoneException)
        {
            Debug.LogWarning("Registry data on the zone has been corrupted: " + timeZoneId);
            SetTimeToUTC();
        }
    }

    // Called when WWW call is completed
    IEnumerator UpdateTimeZone(string query)
    {
        // Same single-request rule as the weather query: the flag returns to true once the
        // response or its error has arrived.
        wwwTimeZoneReady = false;

        wwwTimeZone = new WWW(query);
        yield return wwwTimeZone;

        // Update the info panel
        if (string.IsNullOrEmpty(wwwTimeZone.error))
        {
            timeZoneResult = JsonUtility.FromJson<TimeZoneQueryResponse>(wwwTimeZone.text);

            // Check if timezone data is null (eg: over water)
            if (timeZoneResult.timeZoneId == null)
            {
                // Set time to UTC
                SetTimeToUTC();
            }
            else
            {
                // Update the time text field
                UpdateTimeText(timeZoneResult.timeZoneId, timeZoneResult.timeZoneName);
            }
        }
        else
        {
            Debug.LogWarning("wwwTimeZone request returned an error");
        }

        wwwTimeZoneReady = true;
    }

    /// <summary>
    /// Shows UTC until the time-zone answer arrives. Like the weather, the query is sent only
    /// when no earlier request is pending.
    /// </summary>
    void OnUpdateTimeZone(float lat, float lng)
    {
        // Set the UTC time
        SetTimeToUTC();

        if (wwwTimeZoneReady)
        {
            currQuery = timeZoneQueryBase + "location=" + lat + "," + lng
                + "&timestamp=" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + timeZoneQueryKey;
            timeZoneQueryCoroutine = UpdateTimeZone(currQuery);
            StartCoroutine(timeZoneQueryCoroutine);
        }
    }
    
    void UpdateLatLong(float lat, float lng)
    {
        // Rounds to four decimal places, e.g. 37.123456 becomes 37.1235.
        string latLongString = Mathf.Round(lat * 10000) / 10000 + "/" + Mathf.Round(lng * 10000) / 10000;
        SetText(latLongText, latLongString);
    }

    void SetText(Text textObject, string textString)
    {
        if (textObject != null)
        {
            textObject.text = textString;
        }
        else
        {
            // The target is null in this branch, so the message ends with an empty name.
            Debug.Log("Could not update detail text for " + textObject);
        }
    }

    void PrintWeatherData(WeatherQueryResponse res)
    {
        Debug.Log("Coords: " + res.coord);
        // Assumes a non-empty weather array and non-null wind and sys objects.
        Debug.Log("Weather: " + res.weather[0].main + " desc: " + res.weather[0].description);
        Debug.Log("Temp: " + res.main.temp);
        Debug.Log("Pressure: " + res.main.pressure);
        Debug.Log("Humidity: " + res.main.humidity);
        Debug.Log("Temp_min: " + res.main.temp_min);
        Debug.Log("Temp_max: " + res.main.temp_max);
        Debug.Log("Vis: " + res.visibility);
        Debug.Log("Wind speed: " + res.wind.speed);
        Debug.Log("Wind deg: " + res.wind.deg);
        Debug.Log("Wind gust: " + res.wind.gust);
        Debug.Log("Dt: " + res.dt);
        Debug.Log("Country: " + res.sys.country);
        Debug.Log("Sunrise: " + res.sys.sunrise);
        Debug.Log("Sunset: " + res.sys.sunset);
    }

    void PrintTimeZoneData(TimeZoneQueryResponse res)
    {
        Debug.Log("rawOffset: " + res.rawOffset);
        Debug.Log("dstOffset: " + res.dstOffset);
        Debug.Log("timeZoneId" + res.timeZoneId);
        Debug.Log("timeZoneName" + res.timeZoneName);
    }

}
