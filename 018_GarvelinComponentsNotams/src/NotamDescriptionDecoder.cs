/*
 * Turns raw NOTAM text into a readable description and picks out a danger-area identifier. Decode
 * passes the raw text to DecodeDescription, which runs these steps in order: it strips a trailing
 * CREATED stamp, expands uppercase abbreviations word by word, lowercases the result into sentence
 * case, rewrites each day-month-time-year stamp as local time followed by the UTC value, and
 * finally restores the capitalisation of known terms. The lookup tables and regexes are built once
 * in the constructor and only read afterwards, so one instance can decode many texts. The danger
 * area is matched against the raw text, not the decoded one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Garvelin.Components.Common;

namespace Garvelin.Components.Notams
{
    public class NotamDescriptionDecoder
    {
        /// <summary>
        /// Maps an abbreviation token to its expansion. Keys are uppercase and the lookup is
        /// case-sensitive, so it must run before the text is lowercased.
        /// </summary>
        private readonly Dictionary<string,string> _preSentenceCaseConvertAbbreviations;
        /// <summary>
        /// Terms whose casing is put back after sentence-casing has lowercased them, for example
        /// "class a airspace" becomes "Class A Airspace" again.
        /// </summary>
        private readonly List<string> _postSentenceCaseConvertAbbreviations;
        /// <summary>
        /// Keys are lowercase because the date regex runs on text that ConvertToSentenceCase has
        /// already lowercased.
        /// </summary>
        private readonly Dictionary<string, int> _monthLookup;
        private readonly Regex _removeCreatedDateRegex;
        private readonly Regex _sentenceRegex;
        private readonly Regex _dateTimeRegex;
        private readonly Regex _dangerAreaRegex;

        /// <summary>
        /// Fills every table and regex up front; DecodeDescription and Decode rely on all of them
        /// being present.
        /// </summary>
        public NotamDescriptionDecoder()
        {
            // Removes "CREATED:" through to the end of the input, together with the whitespace
            // before it. Because '.' does not match a newline, this only fires when the stamp sits
            // on the last line.
            _removeCreatedDateRegex = new Regex("\\s*CREATED:.+\\Z");
            // ExplicitCapture makes both groups non-capturing, and the evaluator uppercases the
            // whole match. A first lowercase letter matches, and so does the character after ?, !,
            // ., : or ; plus whitespace.
            _sentenceRegex = new Regex("(^[a-z])|[?!.:;]\\s+(.)", RegexOptions.ExplicitCapture);
            // Expects "dd mon hh:mm yyyy" with single spaces, e.g. "12 jan 10:30 2024" gives
            // groups 12, jan, 10, 30, 2024.
            _dateTimeRegex = new Regex("(\\d{2})\\s(\\w{3})\\s(\\d{2}):(\\d{2})\\s(\\d{4})");
            // Group 1 is either two word characters, spaces or hyphens, a letter and 2–3 digits
            // (e.g. "EG D201" or "EG-D201"), or "AREA" plus a letter and 3 digits, with an
            // optional bracketed letter. It must be bounded by whitespace or by the start or end
            // of the text.
            _dangerAreaRegex = new Regex("(?:\\A|\\s)(((\\w{2}(\\s+|-+)\\w\\d{2,3})|(AREA\\s+\\w\\d{3}))\\(?\\w?\\)?)(?:\\Z|\\s)");

            _preSentenceCaseConvertAbbreviations = new Dictionary<string, string>();
            // Parse comma seperated list of 2 columns, abbreviation,description
            foreach (List<string> t in Common.DelimitedTextReader2.Parse(@"ABN,Airport Beacon
ABV,Above
ACC,Area Control Center (ARTCC)
ACCUM,Accumulate
ACFT,Aircraft
ACR,Air Carrier
ACT,Active
AD,Aerodrome
ADJ,Adjacent
ADZD,Advised
AFD,Airport Facility Directory
AFTN,Afternoon
AGL,Above Ground Level
ALS,Approach Lighting System
ALSTG,Altimeter Setting
ALT,Altitude
ALTM,Altimeter
ALTN,Alternate
ALTNLY,Alternately
AMDT,Amendment
AMGR,Airport Manager
AMOS,Automatic Meteorological Observing System
AMS,Aeronautical Mobile Service
AP,Airport
AP LGT,Airport Lighting
APCH,Approach
APP,Approach Control
APRX,Approximately
ARFF,Aircraft Rescue and Fire Fighting
ARR,Arrival
ARP, Aerodrome Reference Point
ASOS,Automatic Surface Observing System
ASPH,Asphalt
ATC,Air Traffic Control
ATCCC,Air Traffic Control Command Center
ATIS,Automatic Terminal Information Service
AUTH,Authority
AUTOB,Automatic Weather Reporting System
AVBL,Available
AWOS,Automatic Weather Observing/Reporting System
AWY,Airway
AZM,Azimuth
BA FAIR,Braking action fair
BA NIL,Braking action nil
BA POOR,Braking action poor
BC,Back Course
BCN,Beacon
BERM,Snowbank(s) Containing Earth/Gravel
BLW,Below
BND,Bound
BRG,Bearing
BTN,Between
BTW,Between
BYD,Beyond
CAAS,Class A Airspace
CAT,Category
CBAS,Class B Airspace
CBSA,Class B Surface Area
CCAS,Class C Airspace
CCLKWS,Counter clockwise
CCSA,Class C Surface Area
CD,Clearance Delivery
CDAS,Class D Airspace
CDSA,Class D Surface Area
CEAS,Class E Airspace
CESA,Class E Surface Area
CFR,Code of Federal Regulations
CGAS,Class G Airspace
CHAN,Channel
CHG,Change or Modification
CIG,Ceiling
CK,Check
CL,Centre Line
CLKWS,Clockwise
CLR,Clear(ed)
CLSD,Closed
CMB,Climb
CMSND,Commissioned
CNL,Cancel
CNTRLN,Centreline
COM,Communications
CONC,Concrete
CPD,Coupled
CRS,Course
CTC,Contact
CTL,Control
DALGT,Daylight
DCMSN,Decommission
DCMSND,Decommissioned
DCT,Direct
DEG,Degrees
DEGS,Degrees
DEP,Departure
DEP PROC,Departure Procedure
DH,Decision Height
DISABLD,Disabled
DIST,Distance
DLA,Delay or Delayed
DLT,Delete
DLY,Daily
DME,Distance Measuring Equipment
DMSTN,Demonstration
DP,Dewpoint Temperature
DRFT,Snowbank/s Caused by Wind Action
DSPLCD,Displaced
E,East
EB,Eastbound
EFAS,En Route Flight Advisory Service
ELEV,Elevation
ENG,Engine
ENR,En Route
ENRT,En Route
EQPT,Equipment
ENTR,Entire
EVS,Enchanced vision system
EXC,Except
EXER,Exercise
FAC,Facility or Facilities
FAF,Final Approach Fix
FAN MKR,Fan Marker
FDC,Flight Data Center
FI/P,Flight Inspection Permanent
FI/T,Flight Inspection Temporay
FLT,Flight
FM,From
FNA,Final Approach
FPM,Feet Per Minute
FREQ,Frequency
FRH,Fly Runway Heading
FRI,Friday
FRM,From
FRZN,Frozen
FSS,Automated/Flight Service Station
FT,FT
GC,Ground Control
GCA,Ground Control Approach
GCO,Ground Communications Outlet
GND,Ground
GOVT,Government
GP,Glide Path
GPS,Global Positioning System
GRVL,Gravel
HAA,Height Above Airport
HAT,Height Above Touchdown
HDG,Heading
HEL,Helicopter
HELI,Heliport
HGT,Height
HIRL,High Intensity Runway Lights
HIWAS,Hazardous Inflight Weather Advisory Service
HLDG,Holding
HOL,Holiday
HOR,Hour
HJ,Sunrise to Sunset
HP,Holding Pattern
HR,Hour
IAF,Initial Approach Fix
IAP,Instrument Approach Procedure
ID,Identification
IDENT,Ident
IF,Intermediate Approach Fix
ILS,Instrument Landing System
IM,Inner Marker
IMC,Instrument Meteorological Conditions
INBD,Inbound
INDEFLY,Indefinitely
INFO,Information
INOP,Inoperative
INSTR,Instrument
INT,Intersection
INTL,International
INTST,Intensity
IR,Ice On Runway(s)
KT,Knots
L,Left
LAA,Local Airport Advisory
LAT,Latitude
LAWRS,Limited Aviation Weather Reporting Station
LB,Pound(s)
LC,Local Control
LCTD,Located
LDA,Localizer Type Directional Aid
LDG,Landing
LGT,Light or Lighting
LGTD,Lighted
LIRL,Low Intensity Runway Lights
LLWAS,Low Level Wind Shear Alert System
LLZ,Localiser
LM,Compass Locator at ILS Middle Marker
LO,Compass Locator at ILS Outer Marker
LOC,Localiser
LONG,Long
LRN,Long Range Navigation
LUT,Local User Terminal (COSPAS-SARSAT)
LVP,low visibility procedures
LVL,Level
LT,Left Turn
MAG,Magnetic
MAINT,""Maintain, Maintenance""
MALS,Medium Intensity Approach Light System
MALSF,Medium Intensity Approach Light System with Sequenced Flashers
MALSR,Medium Intensity Approach Light System with Runway Alignment Indicator Lights
MAPT,Missed Approach Point
MAX,Maximum
MCA,Minimum Crossing Altitude
MDA,Minimum Descent Altitude
MEA,Minimum En Route Altitude
MED,Medium
MIL,Miltary
MIN,Minute(s)
MIRL,Medium Intensity Runway Lights
MKR,Marker
MLS,Microwave Landing System
MM,Middle Marker
MNM,Minimum
MNT,""Monitor, Monitoring, or Monitored""
MOC,Minimum Obstruction Clearance
MON,Monday
MRA,Minimum Reception Altitude
MSA,""Minimum Safe Altitude, Minimum Sector Altitude""
MSAW,Minimum Safe Altitude Warning
MSG,Message
MSL,Mean Sea Level
MT,Mountain
MTW,Mountain Wave
MU,Mu Meters
MUD,Mud
MUNI,Municipal
N,North
NA,Not Authorized
NAV,Navigation
NB,Northbound
NDB,Nondirectional Radio Beacon
NE,Northeast
NGT,Night
NM,Nautical Mile(s)
NML,Normal
NMR,Nautical Mile Radius
NONSTD,Nonstandard
NOPT,No Procedure Turn Required
NR,Number
NSE,Navigation System Error
NTAP,Notice to Airmen Publication
NW,Northwest
OBSC,Obscured
OBST,Obstruction
OCNL,Occasionally
OM,Outer Marker
OPN,Open
OPR,Operating
OPS,Operation(s)
ORIG,Original
OTS,Out of Service
OVR,Over
PAEW,Personnel and Equipment Working
PAPI,Precision Approach Path Indicator
PAR,Precision Approach Radar
PARL,Parallel
PAT,Pattern
PAX,Passenger(s)
PCL,Pilot Controlled Lighting
PERM,Permanent
PJE,Parachute Jumping Exercise
PLA,Practice Low Approach
PLW,""Plow, Plowed""
PLN,Plan
PN,Prior Notice Required
PPR,Prior Permission Required
PRI,Primary
PROC,Procedure
PROV,Provisional
PROP,Propeller
PSN,position
PSR,Primary Surveillance Radar
PTCHY,Patchy
PTN,Procedure Turn
PVT,Private
RAC,Rules of the Air
RAG,Runway Arresting Gear
RAIL,Runway Alignment Indicator Lights
RAMOS,Remote Automatic Meteorological Observing System
RB,Rescue Boat
RCAG,Remote Communication Air/Ground Facility
RCL,Runway Center Line
RCLL,Runway Center Line Lights
RCC,Rescue Coordination Centre
RCO,Remote Communication Outlet
REC,Receive or Receiver
REIL,Runway End Identifier Lights
RELCTD,Relocated
REP,Report
RL,Report Leaving
RR,Report Reaching
RLLS,Runway Lead-In Light System
RMK,Remark(s)
RMNDR,Remainder
RMZ,Radio Mandatory Zone
RNAV,Area Navigation
RPLC,Replace
RQRD,Required
RRL,Runway Remaining Lights
RSR,En Route Surveillance Radar
RSVN,Reservation
RT,Right Turn
RTE,Route
RTR,Remote Transmitter/Receiver
RTS,Return to Service
RUF,Rough
RVR,Runway Visual Range
RVRM,Runway Visual Range Midpoint
RVRR,Runway Visual Range Rollout
RVRT,Runway Visual Range Touchdown
RWY,Runway
S,South
SA,""Sand, Sanded""
SAR,Search and Rescue
SAT,Saturday
SAWRS,Supplementary Aviation Weather Reporting Station
SB,Southbound
SDF,Simplified Directional Facility
SE,Southeast
SER,Service
SFC,Surface
SFL,Sequence Flashing Lights
SIMUL,Simultaneous or Simultaneously
SID,Standard Instrument Departure
SIG,Significant
SIR,Packed or Compacted Snow and Ice on Runway(s)
SKED,Scheduled or Schedule
SLR,Slush on Runway(s)
SLW,Slow
SR,Sunrise
SRA,Surveillance Radar Approach
SRY,Secondary
SN,Snow
SNBNK,Snowbank/s Caused by Plowing (Windrow(s))
SNOCLO,Aerodrome Closed due to Snow
SNGL,Single
SPD,Speed
SSALF,Simplified Short Approach Lighting with Sequence Flashers
SSALR,Simplified Short Approach Lighting with Runway Alignment Indicator Lights
SSALS,Simplified Short Approach Lighting System
SSR,Secondary Surveillance Radar
STA,Straight-In Approach
STD,Standard
STAR,Standard Terminal Arrival
SUBJ,Subject to
SUN,Sunday
SVC,Service
SW,Southwest
SWEPT,Swept or Broom(ed)
SWY,Stopway
T,Temperature
TACAN,Tactical Air Navigational Aid (Azimuth and DME)
TAR,Terminal Area Surveillance Radar
TDWR,Terminal Doppler Weather Radar
TDZ,Touchdown Zone
TDZ LGT,Touchdown Zone Lights
TEL,telephone
TEMPO,Temporary or Temporarily
TFC,Traffic
TFR,Temporary Flight Restriction
TGL,Touch-and-Go Landings
THN,Thin
THR,Threshold
THRU,Through
THU,Thursday
TIL,Until
TKOF,Takeoff
TM,Traffic Management
TMPA,Traffic Management Program Alert
TMZ,Transponder Mandatory Zone
TRA,Temporary Reserved Airspace
TRML,Terminal
TRNG,Training
TRSN,Transition
TSNT,Transient
TUE,Tuesday
TWR,Airport Control Tower
TWY,Taxiway
UAV,Unmanned Air Vehicles
UFN,Until Further Notice
UNA,Unable
UNL,Unlimited
U/S,Unservicable
UNAVBL,Unavailable
UNLGTD,Unlighted
UNMKD,Unmarked
UNMNT,Unmonitored
UNREL,Unreliable
UNUSBL,Unusable
VASI,Visual Approach Slope Indicator System
VCY,vicinity
VDP,Visual Descent Point
VIA,By Way Of
VICE,Instead/Versus
VIS,Visibility
VMC,Visual Meteorological Conditions
VOL,Volume
VOR,VHF Omni-Directional Radio Range
VORTAC,VOR and TACAN (Collocated)
W,West
WB,Westbound
WED,Wednesday
WEF,With Effect From or Effective From
WI,Within
WID,Wide
WIE,With Immediate Effect or Effective Immediately
WIP,Work in progress
WKDAYS,Monday through Friday
WKEND,Saturday and Sunday
WND,Wind
WO,Without
WPT,Waypoint
WSR,Wet Snow on Runway(s)
WT,Weight
WTR,Water on Runway(s)
WWW,Worldwide Web
WX,Weather
X,Crossing
XNG,Crossing", ','))
            {
                // Dictionary.Add throws on a repeated key, so a duplicate abbreviation in the list
                // above would make the constructor fail.
                this._preSentenceCaseConvertAbbreviations.Add(t[0], t[1]);
            }

            _postSentenceCaseConvertAbbreviations = new List<string>();
            // Splits on '\n' only, so each entry may still carry a '\r' or stray spaces until it
            // is trimmed below.
            string[] postSentenceCaseConvertAbbreviations = @"AMSL
Area Control Center (ARTCC)
Air Traffic Control
Air Traffic Control Command Center
ATIS
ATCC
AIP
Class A Airspace
Class B Airspace
Class B Surface Area
Class C Airspace
Class C Surface Area
Class D Airspace
Class D Surface Area
Class E Airspace
Class E Surface Area
Code of Federal Regulations
Class G Airspace
CTA
CTR
East
Friday
Ground Control
Government
GPS
Local Airport Advisory
Latitude
Longitude
Monday
North
NDB
Northeast
Notice to Airmen Publication
Northwest
South
Saturday
Southeast
Sunday
Southwest
Tactical Air Navigational Aid (Azimuth and DME)
Thursday
Tuesday
TCAS
Airport Control Tower
ARP
VRP
VOR
VOR and TACAN (Collocated)
VHF
UHF
West
Wednesday
Monday through Friday
Saturday and Sunday
RMZ
TMZ
MATZ
ATZ
VFR
IFR
UK
ICAO
CAA
FAA
MHz
KHz".Split('\n');
            foreach (string ac in postSentenceCaseConvertAbbreviations)
            {
                // Trim removes a trailing '\r' left by CRLF line endings; without it, none of the
                // terms would match.
                this._postSentenceCaseConvertAbbreviations.Add(ac.Trim());
            }

            this._monthLookup = new Dictionary<string, int>(12);
            this._monthLookup.Add("jan", 1);
            this._monthLookup.Add("feb", 2);
            this._monthLookup.Add("mar", 3);
            this._monthLookup.Add("apr", 4);
            this._monthLookup.Add("may", 5);
            this._monthLookup.Add("jun", 6);
            this._monthLookup.Add("jul", 7);
            this._monthLookup.Add("aug", 8);
            this._monthLookup.Add("sep", 9);
            this._monthLookup.Add("oct", 10);
            this._monthLookup.Add("nov", 11);
            this._monthLookup.Add("dec", 12);
        }

        /// <summary>
        /// Returns the human-readable description. The order matters: expansion needs uppercase
        /// tokens, sentence-casing then lowercases everything, date parsing needs lowercase month
        /// names, and recasing must come last so sentence-casing does not undo it.
        /// </summary>
        private string DecodeDescription(string text)
        {
            // Remove "CREATED: ..."
            text = _removeCreatedDateRegex.Replace(text, "");

            Match m;

            // Splitting on '.' drops every full stop except one between two digits, so decimal
            // numbers stay whole. Each token is a single word, so lookups only match single-word keys.
            string[] words = Array.FindAll(Regex.Split(text, "(?:[ ]|(?<!\\d)\\.|\\.(?!\\d))+"), w => w.Length > 0);
            // The capacity is only an initial size hint; the builder grows as needed.
            var builder = new StringBuilder(words.Length);

            for (int i = 0; i < words.Length; i++)
            {
                string word = words[i];

                // Only an exact, case-sensitive single-token match is expanded. "RWY" becomes
                // "Runway", but "rwy" or "RWY:" stay as they are.
                if (this._preSentenceCaseConvertAbbreviations.ContainsKey(word))
                {
                    word = this._preSentenceCaseConvertAbbreviations[word];
                }
                // Words are rejoined with single spaces, which leaves a trailing space at the end
                // of the text.
                builder.Append(word + " ");
            }


            // Example: "Runway 09 Closed " becomes "runway 09 closed " and then "Runway 09 closed
            // ". Periods were removed by the split except between digits, where no whitespace
            // follows, so only ?, !, : and ; start a new capital after the first letter.
            text = ConvertToSentenceCase(builder.ToString());
            builder = new StringBuilder(text);

            // Now a bit trickier as we don't just cross out and replace,
            // we add extra comments after and we may also need to parse
            // [day] [month] [hh mm] [year] into day month hh mm year Local time (hh mm UTC)
            MatchCollection ms = _dateTimeRegex.Matches(text);
            for (int i = 0; i < ms.Count; i++)
            {
                m = ms[i];
                // The day, hours, minutes and year are all digit-only groups, so Int32.Parse
                // cannot fail on format here.
                int day = Int32.Parse(m.Groups[1].Value);
                // Throws KeyNotFoundException when the three letters are not a month name, e.g.
                // "12 abc 10:30 2024".
                int month = this._monthLookup[m.Groups[2].Value];
                int hour = Int32.Parse(m.Groups[3].Value);
                int min = Int32.Parse(m.Groups[4].Value);
                int year = Int32.Parse(m.Groups[5].Value);
                // The regex requires four digits, so this only applies to years written like
                // "0024", which become 2024.
                if (year < 100)
                {
                    year += 2000;
                }
                // The stamp is read as UTC. A value that is not a valid date, such as "31 feb",
                // makes the DateTime constructor throw.
                var utcDT = new DateTime(year, month, day, hour, min, 0, DateTimeKind.Utc);
                // Conversion uses the time zone of the machine running the code.
                DateTime localDT = utcDT.ToLocalTime();

                // Replaces every occurrence of the matched text, so a repeated stamp is rewritten
                // on the first pass and later matches find nothing left to change. The date and
                // time formats follow the current culture.
                builder.Replace(m.Groups[0].Value, $"{localDT.ToShortDateString()} {localDT.ToShortTimeString()} ({utcDT.ToShortDateString()} {utcDT.ToShortTimeString()} Zulu)");
            }

            text = builder.ToString();

            for (int i = 0; i < this._postSentenceCaseConvertAbbreviations.Count; i++)
            {
                string abbreviation = this._postSentenceCaseConvertAbbreviations[i];
                // Old and new values are the same term, so the only effect is to recase each
                // case-insensitive hit. Matching is plain substring search, not whole-word.
                text = ReplaceString(text, abbreviation, abbreviation, StringComparison.InvariantCultureIgnoreCase);
            }

            return text;
        }

        /// <summary>
        /// Copies str while replacing each non-overlapping occurrence of oldValue, found with the
        /// given comparison, scanning left to right. Example: ("vor and vor", "VOR", "VOR",
        /// InvariantCultureIgnoreCase) gives "VOR and VOR".
        /// </summary>
        public static string ReplaceString(string str, string oldValue, string newValue, StringComparison comparison)
        {
            var sb = new StringBuilder();

            int previousIndex = 0;
            int index = str.IndexOf(oldValue, comparison);
            while (index != -1)
            {
                // Copies the unmatched text between the previous match end and this match.
                sb.Append(str.Substring(previousIndex, index - previousIndex));
                sb.Append(newValue);
                // Resumes the search after the whole match, so the inserted text is never searched
                // again and matches cannot overlap.
                index += oldValue.Length;

                previousIndex = index;
                index = str.IndexOf(oldValue, index, comparison);
            }
            // Appends whatever follows the last match; with no match at all this is the whole
            // input.
            sb.Append(str.Substring(previousIndex));

            return sb.ToString();
        }

        /// <summary>
        /// Lowercases everything, then uppercases the first letter and the first character after
        /// each sentence-ending mark followed by whitespace.
        /// </summary>
        private string ConvertToSentenceCase(string str)
        {
            return this._sentenceRegex.Replace(str.ToLower(), (s) => s.Value.ToUpper());
        }

        /// <summary>
        /// Builds the result from the raw text and its decoded description, then adds the danger
        /// area when one is found.
        /// </summary>
        public DecodedNotam Decode(string notamText)
        {
            var decodedNotam = new DecodedNotam(notamText, DecodeDescription(notamText));

            Match m;

            // Runs on the raw, case-preserved text, since the pattern's literal "AREA" is
            // case-sensitive; only the first match is used.
            m = _dangerAreaRegex.Match (notamText);
            if (m.Success)
            {
                // Example: "AREA D123" becomes "EG D123", while "EG D201" is kept unchanged.
                decodedNotam.DangerArea = m.Groups[1].Value.Replace("AREA", "EG");
            }

            
            return decodedNotam;
        }

        /// <summary>
        /// Returns true at the first entry equal to toTest by ordinal string equality; an empty
        /// list gives false.
        /// </summary>
        private static bool IsOneOf(string toTest, params string[] strs)
        {
            for (int j = 0; j < strs.Length; j++)
            {
                if (strs[j] == toTest)
                {
                    return true;
                }
            }
            return false;
        }
    }


}
