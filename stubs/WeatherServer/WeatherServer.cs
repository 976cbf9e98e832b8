// Stand-in for the weather and time-zone services that MapDetail asks: a small HTTP server on
// 127.0.0.1 that answers for the nearest place in places.csv, in the services' JSON shapes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

public static class WeatherServer
{
    public const int DefaultPort = 8089;

    class Place
    {
        public string name;
        public double lat;
        public double lng;
        public string timeZoneId;
        public double temp;
        public string condition;
        public double humidity;
        public double wind;
        public double gust;
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : DefaultPort;
        Start(port);
        Console.WriteLine("Weather and time-zone stand-in on http://127.0.0.1:" + port + "/");
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>Starts serving on 127.0.0.1 at the port, on a background thread.</summary>
    public static HttpListener Start(int port)
    {
        List<Place> places = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "places.csv")).Skip(1)
            .Select(line => line.Split(','))
            .Select(f => new Place
            {
                name = f[0], lat = Number(f[1]), lng = Number(f[2]), timeZoneId = f[3], temp = Number(f[4]),
                condition = f[5], humidity = Number(f[6]), wind = Number(f[7]), gust = Number(f[8])
            }).ToList();
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                Answer(context, places);
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    static double Number(string s)
    {
        return double.Parse(s, CultureInfo.InvariantCulture);
    }

    static void Answer(HttpListenerContext context, List<Place> places)
    {
        var query = context.Request.QueryString;
        object body = null;
        try
        {
            if (context.Request.Url.AbsolutePath == "/data/2.5/weather")
            {
                // Only lat and lon are read, so appid and units are ignored and temperatures come
                // back as written in places.csv; the public weather service checks the key and
                // converts temperatures according to units.
                Place p = Nearest(places, Number(query["lat"]), Number(query["lon"]));
                body = new
                {
                    coord = new { lon = p.lng, lat = p.lat },
                    weather = new[] { new { main = p.condition, description = p.condition.ToLowerInvariant() } },
                    main = new { temp = p.temp, humidity = p.humidity },
                    wind = new { speed = p.wind, gust = p.gust },
                    name = p.name,
                    cod = 200
                };
            }
            else if (context.Request.Url.AbsolutePath == "/maps/api/timezone/json")
            {
                // The key parameter is never read here, while the public time-zone service refuses
                // requests without a valid key.
                string[] location = query["location"].Split(',');
                Place p = Nearest(places, Number(location[0]), Number(location[1]));
                TimeZoneInfo zone = TimeZoneInfo.FindSystemTimeZoneById(p.timeZoneId);
                DateTimeOffset time = DateTimeOffset.FromUnixTimeSeconds(long.Parse(query["timestamp"]));
                TimeSpan offset = zone.GetUtcOffset(time);
                body = new
                {
                    dstOffset = (int)(offset - zone.BaseUtcOffset).TotalSeconds,
                    rawOffset = (int)zone.BaseUtcOffset.TotalSeconds,
                    status = "OK",
                    timeZoneId = zone.Id,
                    timeZoneName = zone.IsDaylightSavingTime(time) ? zone.DaylightName : zone.StandardName
                };
            }
            else
            {
                context.Response.StatusCode = 404;
            }
        }
        catch (Exception e) when (e is FormatException || e is NullReferenceException || e is IndexOutOfRangeException)
        {
            context.Response.StatusCode = 400;
        }
        byte[] bytes = Encoding.UTF8.GetBytes(body == null ? "{}" : JsonSerializer.Serialize(body));
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    static Place Nearest(List<Place> places, double lat, double lng)
    {
        double cos = Math.Cos(lat * Math.PI / 180);
        return places.OrderBy(p => Math.Pow(p.lat - lat, 2) + Math.Pow((p.lng - lng) * cos, 2)).First();
    }
}
