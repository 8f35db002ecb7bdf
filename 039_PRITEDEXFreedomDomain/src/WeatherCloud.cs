/*
 * Single cloud layer with coverage, height and a cumulonimbus flag. One constructor takes the
 * coverage enum directly; the other maps METAR coverage codes and a cloud-type suffix.
 */
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain {
    public class WeatherCloud : IWeatherCloud {
        private readonly bool _cumulonimbus;
        private readonly WeatherCloudCoverage _coverage;
        private readonly Distance _height;

        public WeatherCloud(WeatherCloudCoverage coverage, Distance height) {
            _height = height;
            _coverage = coverage;
        }

        /// <summary>
        /// An unrecognised coverage code leaves _coverage at the enum's default value. Both CB and
        /// TCU set the cumulonimbus flag. The first constructor always leaves that flag false.
        /// </summary>
        public WeatherCloud(string coverage, Distance height, string special) {
            if (coverage == "SKC" || coverage == "CLR") _coverage = WeatherCloudCoverage.Clear;
            else if (coverage == "FEW") _coverage = WeatherCloudCoverage.Few;
            else if (coverage == "SCT") _coverage = WeatherCloudCoverage.Scattered;
            else if (coverage == "BKN") _coverage = WeatherCloudCoverage.Broken;
            else if (coverage == "OVC") _coverage = WeatherCloudCoverage.Overcast;
            else if (coverage == "NSC") _coverage = WeatherCloudCoverage.NoSignificantCloud;
            _height = height;
            if (special == "CB" || special == "TCU") _cumulonimbus = true;
        }

        public bool Cumulonimbus {
            get { return _cumulonimbus; }
        }

        public WeatherCloudCoverage Coverage {
            get { return _coverage; }
        }

        public Distance Height {
            get { return _height; }
        }
    }
}
