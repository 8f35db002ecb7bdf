using Garvelin.Common;
using Garvelin.Components.Microservice;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Garvelin.Weather
{
    /// <summary>
    /// The latest METAR and TAF of an airfield, as text whose first line is the report's time and
    /// the rest the report. Reports come from the file cache while fresh, else from the weather
    /// service found through discovery ({address}/metar/{icao} and {address}/taf/{icao}), and are
    /// cached on arrival.
    /// </summary>
    public static class WeatherDataManager
    {
        private static readonly HttpClient s_httpClient = new HttpClient();
        private static readonly IWeatherCache s_cache = new FileWeatherCache();
        private static readonly HashSet<string> s_metarsRequested = new HashSet<string>();

        /// <summary>
        /// The cached METAR, or null. When none is cached one is fetched in the background, so the
        /// next call has it; the map asks for every airfield it draws.
        /// </summary>
        public static string GetMetar(string icaoCode)
        {
            var metar = s_cache.GetMetar(icaoCode);
            if (metar == null)
            {
                lock (s_metarsRequested)
                {
                    if (!s_metarsRequested.Add(icaoCode))
                    {
                        return null;
                    }
                }
                Task.Run(() =>
                {
                    Download("metar", icaoCode, s_cache.SaveMetar);
                    lock (s_metarsRequested)
                    {
                        s_metarsRequested.Remove(icaoCode);
                    }
                });
            }
            return metar;
        }

        /// <summary>
        /// The METAR, from the cache or the service, handed to the callback on a pool thread (null
        /// when there is none).
        /// </summary>
        public static void GetMetarAsync(string icaoCode, Action<string> metarAction)
        {
            Task.Run(() => metarAction(s_cache.GetMetar(icaoCode) ?? Download("metar", icaoCode, s_cache.SaveMetar)));
        }

        /// <summary>
        /// The TAF, from the cache or the service; null when there is none.
        /// </summary>
        public static string GetTaf(string icaoCode)
        {
            return s_cache.GetTaf(icaoCode) ?? Download("taf", icaoCode, s_cache.SaveTaf);
        }

        private static string Download(string report, string icaoCode, Action<string, string> save)
        {
            try
            {
                var discovery = UIContext.Actx.GetService<IDiscoveryService>();
                var address = discovery.ResolveEndpointUrl(MicroserviceConfig.GarvelinWeather).Result;
                if (string.IsNullOrEmpty(address))
                {
                    return null;
                }

                var response = s_httpClient.GetAsync(string.Format("{0}/{1}/{2}", address.TrimEnd('/'), report, icaoCode)).Result;
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }

                var text = response.Content.ReadAsStringAsync().Result;
                save(icaoCode, text);
                return text;
            }
            catch (Exception e)
            {
                Logging.Instance.LogError("WeatherDataManager - failed to download " + report + " for " + icaoCode, e);
                return null;
            }
        }
    }
}
