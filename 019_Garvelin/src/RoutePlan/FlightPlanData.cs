/*
 * Holds one flight plan's editable state (aircraft, times, flight rules, alternates, route and
 * ICAO Field 18 extras) and turns it into message text of the FPL, SPL, CNL and DLA kinds.
 * Assigning Route does most of the derivation: it clones the route, names waypoints from nearby
 * VRPs and airfields, and fills the Field18 aerodrome text, Name and FlightPlanRoute. The message
 * builders then read those derived values together with Aircraft, so Route and Aircraft must both
 * be set before any message is built. Every free-text fragment passes through NormaliseText.
 * Fpline caches the first FPL text it builds.
 */
using PRITEDEX.Freedom.DataAccess.Airfields;
using PRITEDEX.Freedom.DataAccess.Navaids;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;
using Garvelin.Components.Common;
using Garvelin.Core;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Garvelin.Common;

namespace Garvelin.RoutePlan
{
    /// <summary>
    /// Serialised under the element name FlightPlan; the parameterless constructor below is what
    /// XmlSerializer uses to create instances.
    /// </summary>
    [XmlType("FlightPlan")]
    public class FlightPlanData
    {
        /// <summary>
        /// Always holds a clone made by the Route setter, never the caller's own instance, so
        /// waypoint renaming does not touch the caller's route.
        /// </summary>
        private Route _route;
        /// <summary>
        /// Cache behind Fpline; empty or null means the FPL text is rebuilt on the next read.
        /// </summary>
        private string _fpline;
        /// <summary>
        /// Read directly by Field18ToText for the RMK contact text.
        /// </summary>
        private string _contactNumber;
        private DateTime _departureTimeLocal;
        /// <summary>
        /// Starts at the enum's default value, so the first FlightRules assignment of any other
        /// value recomputes FlightLevel.
        /// </summary>
        private FlightRules _flightRules;

        /// <summary>
        /// Fills defaults from the current settings; two people on board and general aviation are
        /// fixed defaults.
        /// </summary>
        public FlightPlanData()
        {
            DepartureTimeLocal = DateTime.Now;
            ArrivalTimeLocal = DateTime.MinValue;
            Status = FlightPlanStatus.New;
            Aircraft = Aircraft.CreateDefaultVehicle();
            Field18 = new Field18();
            Addressing = "";
            GUID = Guid.NewGuid().ToString();
            PeopleOnBoard = 2;
            ContactNumber = RocketRouteSettings.Current.ContactPhoneNumber;
            PilotInCommandName = RocketRouteSettings.Current.CaptainName;
            Alternate1 = RocketRouteSettings.Current.AlternateIcao1;
            Alternate1Name = RocketRouteSettings.Current.AlternateName1;
            Alternate1Loc = RocketRouteSettings.Current.AlternateLocation1;
            Alternate2 = RocketRouteSettings.Current.AlternateIcao2;
            Alternate2Name = RocketRouteSettings.Current.AlternateName2;
            Alternate2Loc = RocketRouteSettings.Current.AlternateLocation2;
            TypeOfFlight = TypeOfFlight.GeneralAviation;
            // FlightRules has not been assigned yet, so the result depends on the enum default;
            // for a non-VFR default, 3500 ft gives 35 and formats as "035", and 4520 ft gives 45.2
            // and formats as "045".
            FlightLevel = FlightRules == FlightRules.Vfr ? "VFR" : (SettingsManager.DefaultWaypointAltitude.Feet / 100f).ToString("000");
        }

        /// <summary>
        /// The given aircraft must not be null, because the endurance calculation below reads its
        /// fuel figures.
        /// </summary>
        public FlightPlanData(Aircraft aircraft)
        {
            DepartureTimeLocal = DateTime.Now;
            ArrivalTimeLocal = DateTime.MinValue;
            Aircraft = aircraft;
            Status = FlightPlanStatus.New;
            Field18 = new Field18();
            Addressing = "";
            GUID = Guid.NewGuid().ToString();
            PeopleOnBoard = 2;
            ContactNumber = RocketRouteSettings.Current.ContactPhoneNumber;
            PilotInCommandName = RocketRouteSettings.Current.CaptainName;
            Alternate1 = RocketRouteSettings.Current.AlternateIcao1;
            Alternate1Name = RocketRouteSettings.Current.AlternateName1;
            Alternate1Loc = RocketRouteSettings.Current.AlternateLocation1;
            Alternate2 = RocketRouteSettings.Current.AlternateIcao2;
            Alternate2Name = RocketRouteSettings.Current.AlternateName2;
            Alternate2Loc = RocketRouteSettings.Current.AlternateLocation2;
            TypeOfFlight = TypeOfFlight.GeneralAviation;
            FlightLevel = FlightRules == FlightRules.Vfr ? "VFR" : (SettingsManager.DefaultWaypointAltitude.Feet / 100f).ToString("000");

            // Apply the value of the endurance automatically        
            float hour = Aircraft.StartFuel.Litres / Aircraft.HourlyFuel.Litres;
            // Endurance is start fuel divided by hourly burn, split into hours and minutes; 100 L
            // at 40 L/h is 2.5 h, which becomes 2*100 + 30 = 230 and later prints as E/0230.
            EnduranceHHMM = (int)hour * 100 + (int)((hour - (int)hour) * 60);
        }

        /// <summary>
        /// Returns null when nothing fails; otherwise returns every failure message, one per line,
        /// in check order.
        /// </summary>
        public string Validate()
        {

            StringBuilder errors = new StringBuilder();

            // A value of exactly "+44" is treated like an empty number, since it is only a
            // dialling prefix.
            if (string.IsNullOrEmpty(ContactNumber))
            {
                errors.AppendLine("A contact number must be specified");
            }
            else if (ContactNumber == "+44")
            {
                errors.AppendLine("A contact number must be specified");
            }

            if (string.IsNullOrEmpty(PilotInCommandName))
            {
                errors.AppendLine("Pilot in command name must be specified");
            }

            if (Aircraft == null)
            {
                errors.AppendLine("An aircraft must be specified");
            }

            // An empty Alternate1 passes; a code of two or three characters is rejected, while a
            // single character is not caught here.
            if (!String.IsNullOrEmpty(Alternate1)
                && (Alternate1.Length > 1) && Alternate1.Length < 4)
            {
                errors.AppendLine("Alternate 1 must have a valid ICAO code");
            }

            // Any non-empty Alternate2 shorter than four characters is rejected.
            if (!String.IsNullOrEmpty(Alternate2)
                && (Alternate2.Length > 0) && Alternate2.Length < 4)
            {
                errors.AppendLine("Alternate 2 must have a valid ICAO code");
            }

            // A missing aircraft also produces this second message, so a null Aircraft yields two
            // entries.
            if (Aircraft == null)
            {
                errors.AppendLine("Please setup aircraft first.");
            }
            else if ( Aircraft.CruiseSpeed.Knots < 1)
            {
                // A cruise speed below 1 kt is rejected because the message builders divide
                // distance by cruise speed to get the EET.
                errors.AppendLine("Aircraft cruise speed is too small.");
            }


            if (Aircraft != null)
            {
                // The aircraft type designator must have between one and four characters.
                if (String.IsNullOrEmpty(Aircraft.IcaoTypeName) || Aircraft.IcaoTypeName.Length > 4)
                {
                    errors.AppendLine(VocabularyService.Instance.GetText("Aircraft ICAO Type validation error"));
                }
            }

            // GNSS in the aircraft equipment requires Field18.Navigation text, which is rendered
            // later as NAV/.
            if (Aircraft != null && Aircraft.ComNavEquipment.HasFlag(ComNavEquipment.Gnss) && string.IsNullOrEmpty(Field18.Navigation))
            {
                errors.AppendLine("If GNSS is specified in aircraft equipment, you must specify additional augmentation in the Navigation field");
            }
            
            if (errors.Length == 0)
            {
                return null;
            }
            else
            {
                return errors.ToString();
            }
        }


        public Aircraft Aircraft { get; set; }
        public string GUID { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// User's chosen contact number
        /// </summary>
        public string ContactNumber
        {
            get { return _contactNumber; }
            set { _contactNumber = value; }
        }
        public string PilotInCommandName { get; set; }
        public int PeopleOnBoard { get; set; }
        /// <summary>
        /// The "Date of flight for ICAO Field 18"
        /// </summary>
        public DateTime DepartureTimeLocal
        {
            // Every assignment also refreshes Field18.DateOfFlight, but only when Field18 already
            // exists.
            get { return _departureTimeLocal; }
            set
            {
                _departureTimeLocal = value;
                if (Field18 != null)
                {
                    // DOF is the UTC date, so it can differ from the local date; 00:30 local at
                    // UTC+2 is 22:30 UTC on the previous day, and that earlier date is what goes
                    // into yyMMdd.
                    Field18.DateOfFlight = _departureTimeLocal.ToUniversalTime().ToString("yyMMdd");
                }
            }
        }
        public DateTime ArrivalTimeLocal { get; set; }

        public TypeOfFlight TypeOfFlight { get; set; }

        public FlightRules FlightRules
        {
            get { return _flightRules; }
            set
            {
                // FlightLevel is recomputed only on a real change, so assigning the same rule
                // again keeps a level the user typed.
                if (value != _flightRules)
                {
                    _flightRules = value;
                    // Switching rules overwrites any user-entered level with "VFR" or the default
                    // altitude in hundreds of feet.
                    FlightLevel = FlightRules == FlightRules.Vfr ? "VFR" : (SettingsManager.DefaultWaypointAltitude.Feet / 100f).ToString("000");
                }
            }
        }

        public string Alternate1 { get; set; }
        public string Alternate1Name { get; set; }
        public string Alternate1Loc { get; set; }
        public string Alternate2 { get; set; }
        public string Alternate2Name { get; set; }
        public string Alternate2Loc { get; set; }

        public string Addressing { get; set; }
        public string AdditionalAddressing { get; set; }
        /// <summary>
        /// Addressing is used as is, and only the additional part is normalised; with "ABCD" and
        /// "efgh-ij" the result is "ABCD EFGH IJ".
        /// </summary>
        public string CompositeAddressing
        {
            get
            {
                if (!string.IsNullOrEmpty(AdditionalAddressing))
                {
                    return string.Format("{0} {1}", Addressing, NormaliseText(AdditionalAddressing));
                }
                else
                {
                    return Addressing;
                }
            }
        }
        public string FlightLevel { get; set; }

        public FlightPlanStatus Status { get; set; }
        public string FlightPlanRoute { get; set; }
        public int EnduranceHHMM { get; set; }
        public Field18 Field18 { get; set; }

        /// <summary>
        /// Built lazily on first read and cached; later changes to route, aircraft or times are not
        /// reflected until the setter stores null or an empty string.
        /// </summary>
        public string Fpline
        {
            get
            {
                if (string.IsNullOrEmpty(_fpline))
                {
                    _fpline = FlightPlanDataToFPline();
                }
                return _fpline;
            }
            set {_fpline = value;}
        }

        public string Field18Text
        {
            // Rendered again on every read, unlike Fpline.
            get {return Field18ToText(Field18);}
        }

        /// <summary>
        /// Reads from this getter by the message builders expect the setter to have run, since they
        /// dereference the route directly.
        /// </summary>
        public Route Route
        {
            get { return _route; }
            set
            {
                // Cloning means a null value throws here, before any lookups run.
                _route = (Route) value.Clone();

                NavaidService navaidService = new NavaidService();

                // Both flags are cleared first so that a previous route's result cannot persist.
                DepartureOnAirfield = false;
                DestinationOnAirfield = false;
                
                for (int i = 0; i < _route.Count; i++)
                {
                    // Intermediate waypoints match a VRP or airfield within 1500 m, while the
                    // first and last waypoints must lie within 20 m of one.
                    float waypointRange = 1500f;
                    if (i == 0 || i == _route.Count - 1)
                    {
                        waypointRange = 20;
                    }

                    Waypoint waypoint = _route[i];
                    
                    // Only a VRP renames the waypoint; navaids of other types are found and then
                    // ignored.
                    NavaidWrapper navaid = navaidService.GetClosestNavaidTo(waypoint.Location, Distance.FromMeters(waypointRange));
                    if (navaid != null && navaid.NavaidType == NAVAIDType.Vrp)
                    {
                        waypoint.Identification = navaid.Name;
                    }

                    // The airfield check runs after the navaid check, so an airfield in range
                    // replaces a VRP name with the airfield ICAO code.
                    AirfieldWrapper airfield = AirfieldService.Instance.GetClosestAirfield(waypoint.Location);
                    if (airfield != null)
                    {
                        if (CalculationService.DistanceBetween(airfield.CenterLocation, waypoint.Location).Metres < waypointRange)
                        {
                            waypoint.Identification = airfield.Icao;

                            // On a one-waypoint route the index is both first and last, but only
                            // DepartureOnAirfield is set because of the else branch.
                            if (i == 0)
                            {
                                DepartureOnAirfield = true;
                            }
                            else if (i == _route.Count - 1)
                            {
                                DestinationOnAirfield = true;
                            }
                        }
                    }
                }

                AirfieldWrapper depAirfield = null;
                string depName = "";
                // Cleared first, so DEP/ is only emitted when one of the branches below supplies
                // text.
                Field18.DepartureAerodrome = "";
                // A departure with no identification is given as coordinates in DEP/, and the plan
                // name gets ZZZZ followed by those same coordinates.
                if (string.IsNullOrEmpty(_route.First.Identification))
                {
                    var locationText = FormatService.FormatCoordinate(CoordinateFormat.DegreesMinutesSeconds_2, 11, _route.First.Location);
                    Field18.DepartureAerodrome = locationText;
                    depName = $"ZZZZ{locationText}";
                }
                else
                {
                    // This lookup has no distance limit, so depName is the nearest airfield's name
                    // even when the identification came from a VRP.
                    depAirfield = AirfieldService.Instance.GetClosestAirfield(_route.First.Location);
                    if (depAirfield != null)
                    {
                        depName = depAirfield.Name;
                        // Identifications ending in ZZ, such as EGZZ, need DEP/ to carry the
                        // airfield name followed by its coordinates.
                        if (_route.First.Identification.ToUpper().EndsWith("ZZ", StringComparison.InvariantCultureIgnoreCase))
                        {
                            Field18.DepartureAerodrome = NormaliseText(depAirfield.Name) + FormatService.FormatCoordinate(CoordinateFormat.DegreesMinutesSeconds_2, 11, _route.First.Location);
                        }
                    }
                }

                AirfieldWrapper destinationAirfield = null;
                string destinationName = "";
                Field18.DestinationAerodrome = "";
                // Same rules as the departure block, applied to the last waypoint and DEST/.
                if (string.IsNullOrEmpty(_route.Last.Identification))
                {
                    var locationText = FormatService.FormatCoordinate(CoordinateFormat.DegreesMinutesSeconds_2, 11, _route.Last.Location);
                    Field18.DestinationAerodrome = locationText;
                    destinationName = $"ZZZZ{locationText}";
                }
                else
                {
                    destinationAirfield = AirfieldService.Instance.GetClosestAirfield(_route.Last.Location);
                    if (destinationAirfield != null)
                    {
                        destinationName = destinationAirfield.Name;
                        if (_route.Last.Identification.ToUpper().EndsWith("ZZ", StringComparison.InvariantCultureIgnoreCase))
                        {
                            Field18.DestinationAerodrome = NormaliseText(destinationAirfield.Name) + FormatService.FormatCoordinate(CoordinateFormat.DegreesMinutesSeconds_2, 11, _route.Last.Location);
                        }
                    }
                }

                // For example "Alpha Field - ZZZZ<coordinates> (date)"; the date format follows
                // the current culture.
                Name = $"{depName} - {destinationName} ({DepartureTimeLocal.ToShortDateString()})";

                // Computed from the cloned route after the waypoint renaming above, so matched VRP
                // and airfield names appear in the route string.
                FlightPlanRoute = FlightPlanRouteFromRoute(_route);
            }
        }

        public bool DepartureOnAirfield { get; set; }

        public bool DestinationOnAirfield { get; set; }

        #region Filed FPLine methods

        /// <summary>
        /// Return string based on current WakeTurbulenceCategory
        /// </summary>
        internal string WakeTurbulenceCategoryString
        {
            // Aircraft must be set; an unmapped category gives an empty string.
            get
            {
                switch (Aircraft.WakeCategory)
                {
                    case WakeTurbulenceCategory.Light:
                        return "L";
                    case WakeTurbulenceCategory.Medium:
                        return "M";
                    case WakeTurbulenceCategory.Heavy:
                        return "H";
                    default:
                        return string.Empty;
                }
            }
        }
        /// <summary>
        /// Return string based on current ComNavEquipment flags
        /// </summary>
        internal string EquipmentString
        {
            // Com/nav letters are appended in a fixed order whatever the flag order; for example
            // Standard, GNSS and Other give "SGZ".
            get
            {
                string comNav = "";
                ComNavEquipment comNavEquipment = Aircraft.ComNavEquipment;
                SurveillanceEquipment equipmentA = Aircraft.SurveillanceEquipmentA;
                SurveillanceEquipment equipmentB = Aircraft.SurveillanceEquipmentB;

                if ((comNavEquipment & ComNavEquipment.Standard) == ComNavEquipment.Standard)
                {
                    comNav += "S";
                }

                if ((comNavEquipment & ComNavEquipment.VhfRtf) == ComNavEquipment.VhfRtf)
                {
                    comNav += "V";
                }

                if ((comNavEquipment & ComNavEquipment.Gnss) == ComNavEquipment.Gnss)
                {
                    comNav += "G";
                }

                if ((comNavEquipment & ComNavEquipment.HfRtf) == ComNavEquipment.HfRtf)
                {
                    comNav += "Y";
                }

                if ((comNavEquipment & ComNavEquipment.UhfRtf) == ComNavEquipment.UhfRtf)
                {
                    comNav += "U";
                }

                if ((comNavEquipment & ComNavEquipment.Ils) == ComNavEquipment.Ils)
                {
                    comNav += "L";
                }

                if ((comNavEquipment & ComNavEquipment.Dme) == ComNavEquipment.Dme)
                {
                    comNav += "D";
                }

                if ((comNavEquipment & ComNavEquipment.Adf) == ComNavEquipment.Adf)
                {
                    comNav += "A";
                }

                if ((comNavEquipment & ComNavEquipment.Vor) == ComNavEquipment.Vor)
                {
                    comNav += "O";
                }

                if ((comNavEquipment & ComNavEquipment.Mls) == ComNavEquipment.Mls)
                {
                    comNav += "T";
                }

                if ((comNavEquipment & ComNavEquipment.Other) == ComNavEquipment.Other)
                {
                    comNav += "Z";
                }



                // Surveillance B is appended only when its numeric value is non-zero; Standard
                // plus GNSS with A set to ModeC and B at zero gives "SG/C".
                var surveillance = SurveillanceEquipmentToString(equipmentA) +
                    ((int)equipmentB != 0 ? SurveillanceEquipmentToString(equipmentB) : "");


                return comNav + "/" + surveillance;
            }
        }
        private string SurveillanceEquipmentToString(SurveillanceEquipment surveillanceEquipment)
        {
            // Each case is an exact match, so a value combining several modes maps to the empty
            // string.
            switch (surveillanceEquipment)
            {
                case SurveillanceEquipment.None:
                    return "N";
                case SurveillanceEquipment.ModeA:
                    return "A";
                case SurveillanceEquipment.ModeC:
                    return "C";
                case SurveillanceEquipment.ModeSE:
                    return "E";
                case SurveillanceEquipment.ModeSH:
                    return "H";
                case SurveillanceEquipment.ModeSI:
                    return "I";
                case SurveillanceEquipment.ModeSL:
                    return "L";
                case SurveillanceEquipment.ModeSX:
                    return "X";
                case SurveillanceEquipment.ModeSP:
                    return "P";
                case SurveillanceEquipment.ModeSS:
                    return "S";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Return string based on current TypeOfFlight
        /// </summary>
        internal string TypeOfFlightString
        {
            get
            {
                // Values without a case, including combined ones, give an empty string.
                switch (TypeOfFlight)
                {
                    case TypeOfFlight.GeneralAviation:
                        return "G";
                    case TypeOfFlight.Scheduled:
                        return "S";
                    case TypeOfFlight.Nonscheduled:
                        return "N";
                    case TypeOfFlight.Military:
                        return "M";
                    case TypeOfFlight.Other:
                        return "X";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Return string base on FlightRules enumeration
        /// </summary>
        internal string FlightRulesString
        {
            get
            {
                // VFR-then-IFR maps to Z and IFR-then-VFR to Y.
                switch (FlightRules)
                {
                    case FlightRules.Vfr:
                        return "V";
                    case FlightRules.Ifr:
                        return "I";
                    case FlightRules.VfrThenIfr:
                        return "Z";
                    case FlightRules.IfrThenVfr:
                        return "Y";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Return all of the supplimental information that can be useful to Flight Plan Servcies (number on board, survival equipment, life jackets
        /// aircraft colours, etc.
        /// </summary>
        public string SupplementalInformation
        {
            // Each item starts with a space, so the result can be appended straight after other
            // text; only E/ and P/ are always present.
            get
            {
                StringBuilder sb = new StringBuilder();

                // E/0115 (4 digit string presenting the total endurance in hours and minutes, this field is mandatory in European airspace)
                sb.AppendFormat(" E/{0}", EnduranceHHMM.ToString("0000"));

                // P/005 (4 digit string presenting the total number of people onboard)
                sb.AppendFormat(" P/{0}", PeopleOnBoard == 0 ? "TBN" : PeopleOnBoard.ToString("000"));

                // The J/ letters come from GenerateLifeJacketsString in the order L, F, U, V.
                if (Aircraft.LifeJackets != LifeJackets.None)
                {
                    // J/L F U (string presenting the equipment of life jackets L = Lights; F=Fluorescein; U=UHF; V=VHF)
                    sb.AppendFormat(" J/{0}", GenerateLifeJacketsString());
                }


                if (Aircraft.SurvivalEquipment != SurvivalEquipment.None)
                {
                    // S/ D M (Survival Equipment D=Desert; P=Polar; J =Jungle; M=Maritime)
                    sb.AppendFormat(" S/{0}", GenerateSurvivalEquipmentString());
                }

                // One covered red dinghy with capacity 6 renders as " D/1 006 C RED"; the capacity
                // is padded to three digits.
                if (Aircraft.DinghiesCarried > 0)
                {
                    // D/1 006 C RED etc.
                    sb.AppendFormat(" D/{0} {1:000}{2}{3}", Aircraft.DinghiesCarried, Aircraft.DinghiesTotalCapacity, Aircraft.DinghiesAreCovered ? " C" : "", string.IsNullOrEmpty(Aircraft.DinghyColours) ? "" : " " + NormaliseText(Aircraft.DinghyColours));
                }

                if (!string.IsNullOrEmpty(Aircraft.Colours))
                {
                    // A/BLU WHI.....
                    sb.AppendFormat(" A/{0}", NormaliseText(Aircraft.Colours));
                }

                // Emitted only when a pilot name exists, after the letters have been normalised
                // and uppercased.
                if (!string.IsNullOrEmpty(PilotInCommandName))
                {
                    // C/... (Pilot in Command)
                    sb.AppendFormat(" C/{0}", NormaliseText(PilotInCommandName));
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Set of radios for ICAO field 18 N
        /// </summary>
        public string GenerateRadiosString()
        {
            // Letters appear in the order U, V, E whatever the flag order.
            StringBuilder sb = new StringBuilder();
            if (Aircraft.Radios.HasFlag(Radio.Uhf))
            {
                sb.Append("U");
            }
            if (Aircraft.Radios.HasFlag(Radio.Vhf))
            {
                sb.Append("V");
            }
            if (Aircraft.Radios.HasFlag(Radio.Elt))
            {
                sb.Append("E");
            }
            return sb.ToString();
        }

        public string GenerateLifeJacketsString()
        {
            // Each flag is tested on its own, so several can combine; Lights plus VHF radios gives
            // "LV".
            StringBuilder sb = new StringBuilder();
            if ((Aircraft.LifeJackets & LifeJackets.Lights) == LifeJackets.Lights)
            {
                sb.Append("L");
            }
            if ((Aircraft.LifeJackets & LifeJackets.Fluorescein) == LifeJackets.Fluorescein)
            {
                sb.Append("F");
            }
            if ((Aircraft.LifeJackets & LifeJackets.UhfRadios) == LifeJackets.UhfRadios)
            {
                sb.Append("U");
            }
            if ((Aircraft.LifeJackets & LifeJackets.VhfRadios) == LifeJackets.VhfRadios)
            {
                sb.Append("V");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Set of survival equipment for ICAO field 19 S
        /// </summary>
        public string GenerateSurvivalEquipmentString()
        {
            // The letter order is D, P, M, J; Polar plus Jungle gives "PJ".
            StringBuilder sb = new StringBuilder();
            if ((Aircraft.SurvivalEquipment & SurvivalEquipment.Desert) == SurvivalEquipment.Desert)
            {
                sb.Append("D");
            }
            if ((Aircraft.SurvivalEquipment & SurvivalEquipment.Polar) == SurvivalEquipment.Polar)
            {
                sb.Append("P");
            }
            if ((Aircraft.SurvivalEquipment & SurvivalEquipment.Maritime) == SurvivalEquipment.Maritime)
            {
                sb.Append("M");
            }
            if ((Aircraft.SurvivalEquipment & SurvivalEquipment.Jungle) == SurvivalEquipment.Jungle)
            {
                sb.Append("J");
            }
            return sb.ToString();
        }

        #endregion

        #region Private support methods
        [NotNull]
        private string FlightPlanRouteFromRoute([NotNull] Route route)
        {
            // Handle some odd preconditions
            if (route.Count < 2)
            {
                // A route with fewer than two waypoints has no route text at all.
                return "";
            }
            if (route.Count == 2)
            {
                // With only a departure and a destination, the route is a single direct leg.
                return "DCT";
            }
            // Otherwise append all the 'waypoints' together that are in Route, or the
            // lat/lon if no identification is present, finishing up by trimming any spaces
            StringBuilder fpRoute = new StringBuilder("");
            // Only intermediate waypoints are listed, because the departure and destination appear
            // in other FPL items.
            for (int i = 1; i < route.Count - 1; i++)
            {
                var waypoint = route[i];
                // Identifications ending in ZZ are placeholders, so those waypoints are written as
                // coordinates, the same as waypoints without a name.
                if (!string.IsNullOrEmpty(waypoint.Identification) && !waypoint.Identification.ToUpper().EndsWith("ZZ"))
                {
                    fpRoute.Append(waypoint.Identification);
                }
                else
                {
                    fpRoute.Append(FormatService.FormatCoordinate(CoordinateFormat.DegreesMinutesSeconds_2, 11, waypoint.Location));
                }

                // Each point is followed by DCT and the trailing space is trimmed below; for the
                // points WAL and an unnamed waypoint this gives "WAL DCT <coordinates> DCT".
                fpRoute.Append(" DCT ");
            }

            return fpRoute.ToString().Trim();
        }

        // Reference: Annex 2 of the ICAO Procedures for Air Navigation Services - Air Traffic Management (PANS-ATM Doc 4444)
        public string FlightPlanDataToFPline()
        {
            // Calculate the EET //
            Distance distance = Route.CalculateDistance();
            // EET in whole minutes is distance divided by cruise speed in m/s, then by 60,
            // rounded; 185200 m at 100 kt (about 51.44 m/s) is 3600 s, or 60 min.
            int minEETdistance = (int)Math.Round(distance.Metres / Aircraft.CruiseSpeed.MetresPerSecond / 60);
            // Minutes split into hours and minutes as HHMM, so 60 becomes "0100" and 135 becomes
            // "0215".
            var EET = $"{minEETdistance / 60:00}{minEETdistance % 60:00}";

            // compose FP, replace names with ZZZZ's if names are empty
            string departureAirfield = string.IsNullOrEmpty(Route.First.Identification) || (Route.First.Identification.ToUpper().Trim() == "EGZZ") ? "ZZZZ" : Route.First.Identification;
            // An empty identification or EGZZ becomes ZZZZ, which is why the Route setter writes
            // the real place into DEP/ and DEST/.
            string destinationAirfield = string.IsNullOrEmpty(Route.Last.Identification) || (Route.Last.Identification.ToUpper().Trim() == "EGZZ") ? "ZZZZ" : Route.Last.Identification;
            string tactype = string.IsNullOrEmpty(Aircraft.IcaoTypeName) ? "ZZZZ" : NormaliseText(Aircraft.IcaoTypeName);
            // Speed is in knots, padded to four digits, so 95 kt gives "0095".
            string speed = Aircraft.CruiseSpeed.Knots.ToString("0000");
            // For VFR the level text is used as is ("N0100VFR"), while other rules put F before
            // the digits ("N0100F035"); the trailing space separates it from the route.
            string fl = FlightRules == FlightRules.Vfr ? $"N{speed}{FlightLevel} " : $"N{speed}F{FlightLevel} ";

            // construct alternative airport strings
            string altnString = GetAlternativeAerodromes();

            // The aircraft name with its spaces removed is the callsign, or ZZZZ when empty; the
            // items are callsign with rules and flight type, type/wake with equipment, departure
            // with UTC time, level with route, destination with EET and alternates, and Field 18.
            return $"(FPL-{(string.IsNullOrEmpty(Aircraft.Name.Replace(" ", "")) ? "ZZZZ" : NormaliseText(Aircraft.Name.Replace(" ", "")))}-{FlightRulesString + TypeOfFlightString}\n" +
                $"-{tactype + "/" + WakeTurbulenceCategoryString}-{EquipmentString}\n-{departureAirfield}{DepartureTimeLocal.ToUniversalTime():HHmm}\n-{fl + FlightPlanRoute}\n-{destinationAirfield + EET}{altnString}\n" +
                $"-{Field18ToText(Field18)})";
        }

        // similar to FPPline, compose SPL to be supplemented to any of the follow: FPL, ACH, CNL, CHG
        public string FlightPlanDataToSPline()
        {
            // Calculate the EET //
            Distance distance = Route.CalculateDistance();
            // Same EET calculation as the FPL builder.
            int minEETdistance = (int)Math.Round(distance.Metres / Aircraft.CruiseSpeed.MetresPerSecond / 60);
            var EET = $"{minEETdistance / 60:00}{minEETdistance % 60:00}";

            // compose FP, replace names with ZZZZ's if names are empty
            string departureAirfield = string.IsNullOrEmpty(Route.First.Identification) || (Route.First.Identification.ToUpper().Trim() == "EGZZ") ? "ZZZZ" : Route.First.Identification;
            string destinationAirfield = string.IsNullOrEmpty(Route.Last.Identification) || (Route.Last.Identification.ToUpper().Trim() == "EGZZ") ? "ZZZZ" : Route.Last.Identification;

            // There is no route or level line; the alternates string starts with a space, so it
            // follows the EET as "-EGKA0045 EGKB", and Field 18 and the supplemental items follow
            // on their own lines.
            return string.Format("(SPL-{0}-{1}\n-{2}{3}\n-{4}\n-{5})", string.IsNullOrEmpty(Aircraft.Name.Replace(" ", "")) ? "ZZZZ" : NormaliseText(Aircraft.Name.Replace(" ", "")),
            departureAirfield + DepartureTimeLocal.ToUniversalTime().ToString("HHmm"), destinationAirfield + EET, GetAlternativeAerodromes(), Field18ToText(Field18), SupplementalInformation);
        }

        public string CancelFlightPlanText()
        {
            // Reads the route field directly, and only an empty identification becomes ZZZZ here.
            string departureAirfield = string.IsNullOrEmpty(_route.First.Identification) ? "ZZZZ" : _route.First.Identification;
            string destinationAirfield = string.IsNullOrEmpty(_route.Last.Identification) ? "ZZZZ" : _route.Last.Identification;

            // The EET repeats the FPL calculation so the cancellation shows the same destination
            // time.
            Distance distance = Route.CalculateDistance();
            int minEETdistance = (int)Math.Round(distance.Metres / Aircraft.CruiseSpeed.MetresPerSecond / 60);
            string EET = $"{minEETdistance / 60:00}{minEETdistance % 60:00}";

            string altnString = GetAlternativeAerodromes();
            return $"(CNL-{(string.IsNullOrEmpty(Aircraft.Name.Replace(" ", "")) ? "zzzz" : NormaliseText(Aircraft.Name.Replace(" ", "")))}-{departureAirfield}{DepartureTimeLocal.ToUniversalTime():HHmm}-{destinationAirfield + EET}\n" +
                $"-{altnString}\n-{Field18ToText(Field18)})";
        }

        /// <summary>
        /// Uses the given new departure time in UTC; DepartureTimeLocal and the DOF derived from it
        /// stay unchanged.
        /// </summary>
        public string DelayFlightPlanText(DateTime newDepartureDateTime)
        {
            string departureAirfield = string.IsNullOrEmpty(_route.First.Identification) ? "ZZZZ" : _route.First.Identification;
            string destinationAirfield = string.IsNullOrEmpty(_route.Last.Identification) ? "ZZZZ" : _route.Last.Identification;

            Distance distance = Route.CalculateDistance();
            int minEETdistance = (int)Math.Round(distance.Metres / Aircraft.CruiseSpeed.MetresPerSecond / 60);
            string EET = $"{minEETdistance / 60:00}{minEETdistance % 60:00}";

            string altnString = GetAlternativeAerodromes();
            return $"(DLA-{(string.IsNullOrEmpty(Aircraft.Name.Replace(" ", "")) ? "ZZZZ" : NormaliseText(Aircraft.Name.Replace(" ", "")))}-{departureAirfield}{newDepartureDateTime.ToUniversalTime():HHmm}-{destinationAirfield + EET}\n" +
                $"-{altnString}\n-{Field18ToText(Field18)})";
        }

        private string GetAlternativeAerodromes()
        {
            // Starts with a space so that it can follow the EET directly; with no alternates the
            // result is a single space.
            string result = " ";
            if (!string.IsNullOrEmpty(Alternate1))
            {
                result += NormaliseText(Alternate1);
            }
            if (!string.IsNullOrEmpty(Alternate2))
            {
                // Alternates "egka" and "egkb" give " EGKA EGKB"; with only Alternate2 the result
                // has two leading spaces.
                result = result + " " + NormaliseText(Alternate2);
            }
            return result;
        }

        private string GetAlternativeAerodromesLocation()
        {
            string result = "";
            if (!string.IsNullOrEmpty(Alternate1))
            {
                // A code ending in zz in any case is replaced by its location text, which is not
                // normalised here.
                string alt1 = Alternate1.ToLower().EndsWith("zz") ? Alternate1Loc : Alternate1;
                result += alt1;
            }
            if (!string.IsNullOrEmpty(Alternate2))
            {
                string alt2 = Alternate2.ToLower().EndsWith("zz") ? Alternate2Loc : Alternate2;
                result = result + " " + alt2;
            }
            return result;
        }

        /// <summary>
        /// Appends Alternate2Name after a space even when Alternate1 is empty.
        /// </summary>
        private string GetAlternativeAerodromeName()
        {
            string result = "";
            if (!string.IsNullOrEmpty(Alternate1))
            {
                result += Alternate1Name;
            }
            if (!string.IsNullOrEmpty(Alternate2))
            {
                result = result + " " + Alternate2Name;
            }
            return result;
        }
        #endregion
        /// <summary>
        /// Render FlightPlanData Field 18 for acceptance by SkyDemon
        /// </summary>
        public string Field18ToText(Field18 field)
        {
            // Items are emitted in a fixed order: NAV, DEP, DEST, DOF, ALTN, TYP, REG, EET, then
            // RMK; each is added only when it has text and ends with a space.
            string plantext = "";
            if (!string.IsNullOrEmpty(Field18.Navigation))
            {
                // NAV/GBAS SBAS RNP2
                plantext += $"NAV/{NormaliseText(Field18.Navigation)} ";
            }
            if (!string.IsNullOrEmpty(Field18.DepartureAerodrome))
            {
                // DEP/EGZZ
                plantext += $"DEP/{NormaliseText(Field18.DepartureAerodrome)} ";
            }
            if (!string.IsNullOrEmpty(Field18.DestinationAerodrome))
            {
                // DEST/EGBC
                plantext += $"DEST/{NormaliseText(Field18.DestinationAerodrome)} ";
            }
            if (!string.IsNullOrEmpty(Field18.DateOfFlight))
            {
                //DOF/190630
                plantext += $"DOF/{NormaliseText(Field18.DateOfFlight)} ";
            }

            //ALTN/ZZZZ <name> <location>
            if (!string.IsNullOrEmpty(Alternate1) && Alternate1.ToLower() == "zzzz")
            {
                // ALTN/ carries a name and location only for an alternate coded exactly ZZZZ,
                // ignoring case.
                plantext += $"ALTN/{NormaliseText(Alternate1Name)} {NormaliseText(Alternate1Loc)} ";
            }
            if (!string.IsNullOrEmpty(Alternate2) && Alternate2.ToLower() == "zzzz")
            {
                // When both alternates are ZZZZ, they share a single ALTN/ prefix, giving
                // "ALTN/NAME1 LOC1 NAME2 LOC2".
                string alt = !string.IsNullOrEmpty(Alternate1) && Alternate1.ToLower() == "zzzz" ? "" : "ALTN/";
                plantext += $"{alt}{NormaliseText(Alternate2Name)} {NormaliseText(Alternate2Loc)} ";
            }
            //TYP/G115
            if (!string.IsNullOrEmpty(Field18.TypeOfAircraft))
            {
                plantext += $"TYP/{NormaliseText(Field18.TypeOfAircraft)} ";
            }
            //REG/...
            if (!string.IsNullOrEmpty(Field18.Registration))
            {
                plantext += $"REG/{NormaliseText(Field18.Registration)} ";
            }
            //EET/ EGTO0400 EGXX0000
            if (!string.IsNullOrEmpty(Field18.EstimatedElapsedTime))
            {
                plantext += $"EET/{NormaliseText(Field18.EstimatedElapsedTime)} ";
            }

            // RMK is always emitted, because the contact and filing text is appended even when no
            // remark exists.
            string remark = Field18.Remark;
            if (!string.IsNullOrEmpty(remark))
            {
                remark += " ";
            }
            // NormaliseText on the next line turns the plus sign of "+44 1234" into a space,
            // giving "CONTACT  44 1234".
            remark += $"CONTACT {_contactNumber} Filed BY GARVELIN {SettingsManager.AppName}";
            plantext += $"RMK/{NormaliseText(remark)} ";

            // Removes the trailing space left by the last item.
            return plantext.TrimEnd();
        }

        /// <summary>
        /// Ensures the text only contains alphanumeric characters and spaces - nothing else, which is vital for flightplan text
        /// </summary>
        /// <param name="text">Any space for expansion - being present maybe is valid sometimes (names, procedures, remarks)</param>
        public string NormaliseText(string text)
        {
            // Null or empty input becomes an empty string.
            try
            {
                if (string.IsNullOrEmpty(text))
                {
                    return string.Empty;
                }

                // match alphanumeric (upper case now replaced lower case) (and scrub the name)
                Regex reg = new Regex("[^a-zA-Z0-9 ]");
                // Disallowed characters become spaces rather than being removed, so word breaks
                // remain; "Blue/White" becomes "Blue White".
                text = reg.Replace(text, " ");

                return text.ToUpper();
            }
            catch (Exception ex)
            {
                // If anything fails, the error is logged and the original text is returned
                // uppercased, with nothing replaced.
                Logging.Instance.LogError("FlightPlanData.NormaliseText() " + ex.Message, ex);
                return text.ToUpper();
            }
        }
    }
}
