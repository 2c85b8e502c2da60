using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.Extensions.SatOrbProp.Helpers
{
    /// <summary>
    /// Cloud cover in percent from the OpenWeatherMap 5 day / 3 hour forecast. The connection holds
    /// the open options, the address is ForecastUrl; each position (rounded to 0.1 degree) is asked
    /// once until ClearCache.
    /// </summary>
    public class OpenWeatherMapWeatherService : IWeatherService
    {
        /// <summary>
        /// The value for a time no forecast step covers, or a forecast that could not be read;
        /// it is below every cloud cover limit.
        /// </summary>
        public const double NoValue = -9999.0;

        /// <summary>
        /// Half the forecast step: a time further from every step has no value.
        /// </summary>
        private static readonly TimeSpan maxDistance = TimeSpan.FromHours(1.5);

        /// <summary>The forecast address: [LAT] and [LON] of the position, [APIKEY] the user's key.</summary>
        public static string ForecastUrl = "http://api.openweathermap.org/data/2.5/forecast?lat=[LAT]&lon=[LON]&appid=[APIKEY]";

        private readonly string connection;
        private readonly ConcurrentDictionary<(double Lat, double Lon), (DateTime Time, double Clouds)[]> forecasts = new();

        public OpenWeatherMapWeatherService(string connection)
        {
            this.connection = connection;
        }

        public double GetWeather(ProcessInfo processInfo, DVector2 ddPos, DateTime dateTime)
        {
            var forecast = forecasts.GetOrAdd((Math.Round(ddPos.Y, 1), Math.Round(ddPos.X, 1)), key => loadForecast(processInfo, key.Lat, key.Lon));
            DateTime utc = dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime;
            double clouds = NoValue;
            TimeSpan best = maxDistance;
            foreach (var step in forecast)
            {
                TimeSpan distance = (step.Time - utc).Duration();
                if (distance <= best)
                {
                    best = distance;
                    clouds = step.Clouds;
                }
            }
            return clouds;
        }

        public void ClearCache()
        {
            forecasts.Clear();
        }

        /// <summary>
        /// A failed request is logged once and kept as an empty forecast, so the position gives
        /// NoValue until ClearCache.
        /// </summary>
        private (DateTime Time, double Clouds)[] loadForecast(ProcessInfo processInfo, double lat, double lon)
        {
            try
            {
                string url = connection + "|" + ForecastUrl;
                Dictionary<string, string> openOptions = WebRequestHelper.GetOpenOptions(ref url);
                url = url.Replace("[LAT]", lat.ToString(CultureInfo.InvariantCulture)).Replace("[LON]", lon.ToString(CultureInfo.InvariantCulture));
                CredentialStore.Instance.ApplyAuthentication(processInfo, ref url, openOptions);
                JObject response = JObject.Parse(WebRequestHelper.GetResponseString(url, openOptions));
                return response["list"]?.Select(step => (DateTimeOffset.FromUnixTimeSeconds((long)step["dt"]).UtcDateTime, (double)step["clouds"]["all"])).ToArray()
                    ?? Array.Empty<(DateTime, double)>();
            }
            catch (Exception ex)
            {
                GlobalLog.LogWarning(ex, "Could not read the OpenWeatherMap forecast.");
                return Array.Empty<(DateTime, double)>();
            }
        }
    }
}
