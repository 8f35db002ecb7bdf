using System.Globalization;

namespace PRITEDEX.Freedom.DataAccess.WeatherTypes
{
    /// <summary>
    /// One wind forecast on offer: the archive file under the wind data address and the hours
    /// of the forecast after the time it was generated (its text form, which the forecast slider
    /// reads as a number).
    /// </summary>
    public class WeatherDataArchive
    {
        public WeatherDataArchive(int forecastHours, string filename)
        {
            ForecastHours = forecastHours;
            Filename = filename;
        }

        public int ForecastHours { get; private set; }

        public string Filename { get; private set; }

        public override string ToString()
        {
            return ForecastHours.ToString(CultureInfo.InvariantCulture);
        }
    }
}
