using UnityEngine;

// This script is the json response for the weather query.
// Refer to https://openweathermap.org/current#parameter for more info

[System.Serializable]
public class WeatherQueryResponse
{
    /// <summary>
    /// Field names must match the response's JSON keys exactly, since JsonUtility maps by name.
    /// Keys with no matching field are ignored.
    /// </summary>
    public Coordinates coord;
    public WeatherData[] weather;
    /// <summary>
    /// A JSON key "base" would not fill this field, because the names differ.
    /// </summary>
    public string base_station;
    public WeatherDataMain main;
    public int visibility;
    public WindData wind;
    public Clouds clouds;
    public int dt;
    public Sys sys;
    public int id;
    public string name;
    public int cod;
}

// Temp, pressure, humidity and temps
[System.Serializable]
public class WeatherDataMain
{
    /// <summary>
    /// Units follow the query's "units=imperial" parameter, so temp is in °F and wind speed in mph.
    /// </summary>
    public float temp;
    public float pressure;
    public float humidity;
    public float temp_min;
    public float temp_max;
}

// weather info
[System.Serializable]
public class WeatherData
{
    public int id;                  // eg: 800
    public string main;             // eg: "clear"
    public string description;      // eg: "clear sky"
    public string icon;             // eg: "01n"
}

// info on wind
[System.Serializable]
public class WindData
{
    public float speed;
    public float deg;
    /// <summary>
    /// Left at 0 when the response has no gust value, which then shows as "0 mph gusts".
    /// </summary>
    public float gust;
}

// GPS coordinates
[System.Serializable]
public class Coordinates
{
    public float lon;
    public float lat;
}

// cloud coverage
[System.Serializable]
public class Clouds
{
    public int all;
}

[System.Serializable]
public class Sys
{
    public int type;
    public int id;
    public float message;
    public string country;
    /// <summary>
    /// Unix timestamps in seconds.
    /// </summary>
    public int sunrise;     // UTC conversion
    public int sunset;      // UTC conversion
}
