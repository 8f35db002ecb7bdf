using System;
using System.Xml.Serialization;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.RoutePlanning
{
    /// <summary>
    /// The details noted for one airfield of a route plan: its runway, frequencies and the weather
    /// of its ATIS broadcast. Zero means not noted.
    /// </summary>
    [Serializable]
    public class RoutePlanAirfieldInformation
    {
        public RoutePlanAirfieldInformation()
        {
            RunwayNumber = -1;
            WindDirectionDegrees = Bearing.Zero;
            WindSpeedKnots = Speed.Zero;
        }

        public string IcaoCode { get; set; }

        /// <summary>
        /// The active runway; negative when not noted.
        /// </summary>
        public int RunwayNumber { get; set; }

        /// <summary>
        /// The letter of the ATIS information.
        /// </summary>
        public char AtisInfo { get; set; }

        public decimal AtisFrequency { get; set; }

        public decimal ApproachFrequency { get; set; }

        public decimal TowerFrequency { get; set; }

        public decimal GroundFrequency { get; set; }

        public int Qnh { get; set; }

        public int Qfe { get; set; }

        public int TemperatureDegreesCelsius { get; set; }

        public int DewPointDegreeesCelsius { get; set; }

        public int CloudBaseFeet { get; set; }

        public int VisibilityMetres { get; set; }

        /// <summary>
        /// Where the wind blows from.
        /// </summary>
        public Bearing WindDirectionDegrees { get; set; }

        public Speed WindSpeedKnots { get; set; }

        [XmlIgnore]
        public WindVelocity WindVelocity
        {
            get { return new WindVelocity(WindDirectionDegrees, WindSpeedKnots); }
        }
    }
}
