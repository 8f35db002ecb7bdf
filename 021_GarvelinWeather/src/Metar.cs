using PRITEDEX.Freedom.Domain;
using System;

namespace Garvelin.Weather
{
    /// <summary>
    /// What the map shows of one METAR: when it was observed (local time) and the weather icon it
    /// stands for.
    /// </summary>
    public class Metar
    {
        public DateTime ValidFrom { get; set; }

        public WeatherIconType Icon { get; set; }
    }
}
