using System;
using System.Xml.Serialization;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.RoutePlanning
{
    /// <summary>
    /// One line of a route plan: the leg from one point to the next, what the pilot plans for it
    /// (altitudes, wind, variation, radio) and what is worked out from them (heading, drift,
    /// ground speed, time and fuel; see RoutePlan.CalculateFuelBurnForLeg).
    /// </summary>
    [Serializable]
    public class RoutePlanLeg
    {
        public RoutePlanLeg()
        {
            SafeAltitude = Distance.Zero;
            PlannedAltitude = Distance.Zero;
            TrueTrack = Bearing.Zero;
            WindDirection = Bearing.Zero;
            WindSpeed = Speed.Zero;
            MagneticVariation = Bearing.Zero;
            Airspeed = Speed.Zero;
            Distance = Distance.Zero;
            Drift = Bearing.Zero;
            MagneticHeading = Bearing.Zero;
            GroundSpeed = Speed.Zero;
            FuelBurn = Volume.Zero;
            Eta = DateTime.Today;
        }

        public string From { get; set; }

        public string To { get; set; }

        public Distance SafeAltitude { get; set; }

        public Distance PlannedAltitude { get; set; }

        public Bearing TrueTrack { get; set; }

        /// <summary>
        /// Where the wind blows from.
        /// </summary>
        public Bearing WindDirection { get; set; }

        public Speed WindSpeed { get; set; }

        [XmlIgnore]
        public WindVelocity WindVelocity
        {
            get { return new WindVelocity(WindDirection, WindSpeed); }
            set
            {
                WindDirection = value.Direction;
                WindSpeed = value.Speed;
            }
        }

        /// <summary>
        /// East is positive: the magnetic heading is the true heading less the variation.
        /// </summary>
        public Bearing MagneticVariation { get; set; }

        /// <summary>
        /// The true airspeed flown on the leg; zero takes the aircraft's cruise speed.
        /// </summary>
        public Speed Airspeed { get; set; }

        public Distance Distance { get; set; }

        /// <summary>
        /// The time the leg starts.
        /// </summary>
        public DateTime Eta { get; set; }

        /// <summary>
        /// The actual time noted in flight, as the pilot writes it.
        /// </summary>
        public string Ata { get; set; }

        public string FisName { get; set; }

        public string FisFrequency { get; set; }

        public string VorFrequency { get; set; }

        public string Squawk { get; set; }

        #region Worked out

        public Bearing Drift { get; set; }

        public Bearing MagneticHeading { get; set; }

        public Speed GroundSpeed { get; set; }

        public double TimeSeconds { get; set; }

        [XmlIgnore]
        public TimeSpan Time
        {
            get { return TimeSpan.FromSeconds(TimeSeconds); }
        }

        public Volume FuelBurn { get; set; }

        #endregion
    }
}
