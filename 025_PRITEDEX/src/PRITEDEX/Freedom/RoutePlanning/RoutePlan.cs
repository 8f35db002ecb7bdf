using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Garvelin.Common;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service;

namespace PRITEDEX.Freedom.RoutePlanning
{
    /// <summary>
    /// A pilot's flight plan log: the route, the aircraft flying it, the airfield details, one
    /// line per leg and the fuel for taxi and reserve. It is saved as XML (RoutePlanManager).
    /// </summary>
    [Serializable]
    public class RoutePlan
    {
        public RoutePlan()
        {
            AirfieldInformation = new List<RoutePlanAirfieldInformation>();
            Legs = new List<RoutePlanLeg>();
            ApproachPlates = new List<ApproachPlateInfoToFile>();
            FuelForReserve = Volume.Zero;
            FuelForTaxi = Volume.Zero;
        }

        public string Title { get; set; }

        public Aircraft Aircraft { get; set; }

        /// <summary>
        /// The route the legs were made from; null for a plan typed in by hand.
        /// </summary>
        public Route Route { get; set; }

        public List<RoutePlanAirfieldInformation> AirfieldInformation { get; set; }

        public List<RoutePlanLeg> Legs { get; set; }

        public Volume FuelForReserve { get; set; }

        public Volume FuelForTaxi { get; set; }

        /// <summary>
        /// The approach plates printed with the plan.
        /// </summary>
        [XmlIgnore]
        public IList<ApproachPlateInfoToFile> ApproachPlates { get; set; }

        /// <summary>
        /// The approach plates as they are saved: each plate's archive and id. A plate whose
        /// archive is no longer installed is dropped on loading.
        /// </summary>
        [XmlArray("ApproachPlates")]
        public RoutePlanApproachPlate[] SavedApproachPlates
        {
            get
            {
                var plates = new RoutePlanApproachPlate[ApproachPlates.Count];
                for (int i = 0; i < plates.Length; i++)
                {
                    plates[i] = new RoutePlanApproachPlate { ApproachPlateFilePath = ApproachPlates[i].ApproachPlateFilePath, Id = ApproachPlates[i].ApproachPlateInfo.Id };
                }
                return plates;
            }
            set
            {
                ApproachPlates = new List<ApproachPlateInfoToFile>();
                foreach (RoutePlanApproachPlate plate in value)
                {
                    if (File.Exists(plate.ApproachPlateFilePath))
                    {
                        ApproachPlates.Add(new ApproachPlateInfoToFile(plate.ApproachPlateFilePath, ApproachPlateService.ApproachPlateForId(plate.ApproachPlateFilePath, plate.Id)));
                    }
                }
            }
        }

        [XmlIgnore]
        public Distance TotalDistance
        {
            get
            {
                Distance total = Distance.Zero;
                foreach (RoutePlanLeg leg in Legs)
                {
                    total += leg.Distance;
                }
                return total;
            }
        }

        [XmlIgnore]
        public TimeSpan TotalTime
        {
            get
            {
                TimeSpan total = TimeSpan.Zero;
                foreach (RoutePlanLeg leg in Legs)
                {
                    total += leg.Time;
                }
                return total;
            }
        }

        /// <summary>
        /// The fuel the legs burn, as last worked out by CalculateFuelBurnForLeg.
        /// </summary>
        public Volume CalculateFuelBurnVolume()
        {
            Volume total = Volume.Zero;
            foreach (RoutePlanLeg leg in Legs)
            {
                total += leg.FuelBurn;
            }
            return total;
        }

        /// <summary>
        /// Works out the leg's heading into the wind, drift, magnetic heading, ground speed, time
        /// and fuel at the aircraft's cruise burn, as the route briefing does for a leg. A leg with
        /// no airspeed of its own is flown at the aircraft's cruise speed. A time that cannot be
        /// worked out (no ground speed) is taken as 24 hours.
        /// </summary>
        public void CalculateFuelBurnForLeg(RoutePlanLeg leg)
        {
            Speed airspeed = leg.Airspeed == Speed.Zero ? Aircraft.CruiseSpeed : leg.Airspeed;
            WindVelocity wind = leg.WindVelocity;

            Bearing heading = wind.CalculateRequiredHeading(leg.TrueTrack, airspeed);
            leg.GroundSpeed = wind.CalculateGroundSpeed(heading, airspeed);
            leg.Drift = heading - leg.TrueTrack;
            leg.MagneticHeading = heading - leg.MagneticVariation;

            double timeSeconds = leg.Distance.Metres / leg.GroundSpeed.MetresPerSecond;
            if (double.IsNaN(timeSeconds) || timeSeconds > 86400)
            {
                Logging.Instance.LogError("RoutePlan.CalculateFuelBurnForLeg - the leg time is invalid", timeSeconds.ToString());
                timeSeconds = 86400;
            }
            leg.TimeSeconds = timeSeconds;
            leg.FuelBurn = Aircraft.CruiseHourlyFuelBurn * (float) leg.Time.TotalHours;
        }
    }
}
