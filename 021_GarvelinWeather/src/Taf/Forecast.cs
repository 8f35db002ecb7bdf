/*
 * Holds a decoded TAF: the trimmed raw text, the station, the issue time and the sections parsed
 * from it, in order.
 */
namespace Garvelin.Weather.Taf {
    using System;
    using System.Collections.Generic;

    public class Forecast {
        public Forecast(string rawTaf) {
            RawTaf = rawTaf;

            Sections = new List<ForecastSection>();
        }

        public string RawTaf { get; private set; }

        public string IcaoCode { get; set; }

        public DateTime Issued { get; set; }

        public bool IssuedZuluTime { get; set; }

        /// <summary>
        /// The first entry comes from the header line, and each later line adds one.
        /// </summary>
        public IList<ForecastSection> Sections { get; private set; }
    }
}
