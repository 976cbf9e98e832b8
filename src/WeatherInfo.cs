using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeatherInfo : MonoBehaviour
{
    /// <summary>
    /// Fixed coordinates; the lat and lng passed to OnUpdateWeather are not used in this request.
    /// </summary>
    string weatherQuery = "http://api.openweathermap.org/data/2.5/weather?lat=35&lon=139&appid=YOUR_OPENWEATHERMAP_APP_ID";
    WWW www;
    IEnumerator weatherQueryCoroutine;
    bool wwwReady = true;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    // Called when WWW call is completed
    IEnumerator UpdateWeather(string query)
    {
        wwwReady = false;

        www = new WWW(query);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogWarning("WWW request returned an error");
        }

        // Like MapDetail, an error restores wwwReady too, so a later request can start.
        wwwReady = true;
    }

    public void OnUpdateWeather(float lat, float lng)
    {
        // Start a new coroutine to GET data
        if (wwwReady)
        {
            weatherQueryCoroutine = UpdateWeather(weatherQuery);
            StartCoroutine(weatherQueryCoroutine);
        }
    }
}
