/*
 * Supplies fixed lookup text for expanding NOTAM abbreviations and two-letter Q codes. Two public
 * constant strings hold abbreviation data as raw CSV-style text for other code to parse.
 * GetQCodeDecodes parses a private Q-code table on every call and returns a new dictionary from
 * each code to a QCodeDecode, which pairs the decode text with a Vfr flag. Nothing is cached or
 * shared between calls, so each caller owns the dictionary it gets and can change it without
 * affecting any later call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Garvelin.Components.Common;

namespace Garvelin.Components.Notams
{
    /// <summary>
    /// Pairs a Q code's readable text with the flag taken from the table's third column. The
    /// constructor is internal, so outside this assembly only the default value can be made, and
    /// that value has a null Decode and a false Vfr.
    /// </summary>
    public struct QCodeDecode
    {
        public readonly string Decode;
        /// <summary>
        /// GetQCodeDecodes sets this only when the row's third field is exactly the upper-case
        /// letter Y. An empty, missing, lower-case or padded third field gives false.
        /// </summary>
        public readonly bool Vfr;

        internal QCodeDecode(string decode, bool vfr)
        {
            this.Decode = decode;
            this.Vfr = vfr;
        }
    }
    /// <summary>
    /// All tables are compile-time string constants. Only the Q-code table is parsed here; the two
    /// public tables are handed out as raw text.
    /// </summary>
    public static class NotamDecodes
    {
        /// <summary>
        /// Holds one phrase per line with no delimiter, so it is a single column. Many lines repeat
        /// expansions from PreSentenceCaseDecodeCsv exactly, such as Area Control Center (ARTCC)
        /// for ACC and Monday through Friday for WKDAYS. Others are bare abbreviations such as GPS,
        /// ICAO or MHz. Each line keeps the capitalisation it is written with.
        /// </summary>
        public const string PostSentenceCaseDecodeCsv = @"AMSL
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
KHz";

        /// <summary>
        /// Each line is an abbreviation, a comma, then its expansion. Keys may contain spaces or
        /// slashes (AP LGT, FI/P, U/S), and some keys are the start of longer keys (AP and AP LGT,
        /// DEP and DEP PROC, TDZ and TDZ LGT). In this verbatim string each doubled quote stands
        /// for one quote character. So MAINT, MNT, MSA, PLW and SA carry their expansions in
        /// standard CSV quoting, because those expansions contain commas.
        /// </summary>
        public const string PreSentenceCaseDecodeCsv = @"ABN,Airport Beacon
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
XNG,Crossing";

        /// <summary>
        /// Builds the Q-code lookup from scratch on every call by parsing Q_CODE_DECODES_CSV one
        /// row at a time. The first field becomes the key, the second becomes Decode, and an
        /// optional third field decides Vfr. Each row must supply at least a code and a decode. The
        /// result is a fresh mutable dictionary, so callers that need it often may want to keep
        /// their own copy instead of calling this again.
        /// </summary>
        public static IDictionary<string, QCodeDecode> GetQCodeDecodes()
        {
            // 128 is only the starting capacity. The table has more rows than that, so the
            // dictionary grows as it fills.
            var result = new Dictionary<string, QCodeDecode>(128);
            // Each item yielded is one row's fields in order: code, decode text, then the optional
            // flag.
            foreach (var entriesInLine in DelimitedTextReader2.Parse(Q_CODE_DECODES_CSV, ','))
            {
                // The decode text is taken as written, including any trailing space. For example,
                // the FI row yields "Aircraft de-ice " with its space kept.
                var decode = entriesInLine[1];
                // The Count check covers rows with no third field. Example: "RD,Danger Area,Y"
                // gives Vfr true. "LA,Approach lighting system," has an empty third field, and
                // "MY,Rapid exit taxiway" has none, so both give false.
                var vfr = entriesInLine.Count >= 3 ? entriesInLine[2] == "Y" : false;
                var value = new QCodeDecode(decode, vfr);
                // Dictionary.Add throws ArgumentException on a repeated key, so every code in the
                // table must be unique. Each two-letter code appears once as written. Keys are
                // compared with exact, case-sensitive matching.
                result.Add(entriesInLine[0], value);
            }
            return result;
        }
        /// <summary>
        /// Rows are code, decode, flag, grouped by first letter (L lighting, M movement area, F
        /// facilities, C surveillance and comms, I ILS, N navaids, A airspace, S services, P
        /// procedures, R restrictions, W warnings, O other). Most rows end with a trailing comma,
        /// giving an empty flag. MY, IN, RM, GA and GW have no third field at all, and both forms
        /// produce Vfr false. Y is set on FA, FP, AZ, all R rows except RM, every W row, OB, OL and
        /// XX. IX, IY and AC use CSV quoting because their decode text contains commas.
        /// </summary>
        const string Q_CODE_DECODES_CSV = @"LA,Approach lighting system,
LB,Aerodrome beacon,
LC,Runway centre line lights,
LD,Landing direction indicator lights,
LE,Runway edge lights,
LF,Sequenced flashing lights,
LG,Pilot-controlled lighting,
LH,High intensity runway lights,
LI,Runway end identifier lights,
LJ,Runway alignment indicator lights,
LK,Category II components of approach lighting system,
LL,Low intensity runway lights,
LM,Medium intensity runway lights,
LP,Precision approach path indicator,
LR,All landing area lighting facilities,
LS,Stopway lights,
LT,Threshold lights,
LU,Helicopter approach path indicator,
LV,Visual approach slope indicator system,
LW,Heliport lighting,
LX,Taxiway centre line lights,
LY,Taxiway edge lights,
LZ,Runway touchdown zone lights,
MA,Movement Area,
MB,Bearing strength,
MC,Clearway,
MD,Declared distances,
MG,Taxiing guidance system,
MH,Runway arresting gear,
MK,Parking area,
MM,Daylight markings,
MN,Apron,
MO,Stopbar,
MP,Aircraft stands,
MR,Runway,
MS,Stopway,
MT,Threshold,
MU,Runway turning bay,
MW,Strip,
MX,Taxiway(s),
MY,Rapid exit taxiway
FA,Facilities Aerodrome,Y
FB,Braking action measurement equipment,
FC,Ceiling measurement equipment,
FD,Docking system,
FE,Oxygen,
FF,Fire fighting and rescue,
FG,Ground movement control,
FH,Helicopter alighting area/platform,
FI,Aircraft de-ice ,
FJ,Oils,
FL,Landing direction indicator,
FM,Meteorological service,
FO,Fog dispersal system,
FP,Heliport,Y
FS,Snow removal equipment,
FT,Transmissometer,
FU,Fuel availability,
FW,Wind direction indicator,
FZ,Customs,
CA,Radar & Comms Air/ground,
CB,Automatic dependent surveillance-broadcast,
CC,Automatic dependent surveillance-contract,
CD,Controller pilot data link,
CE,En route surveillance radar,
CG,Ground controlled approach system,
CL,Selective calling system,
CM,Surface movement radar,
CP,Precision approach radar,
CR,Surveillance radar element of precision approach radar system,
CS,Secondary surveillance radar,
CT,Terminal area surveillance radar,
IC,Instrument landing system,
ID,DME associated with ILS,
IG,Glide path (ILS),
II,Inner marker (ILS),
IL,Localizer (ILS),
IM,Middle marker (ILS),
IN,Localizer (not associated with ILS)
IO,Outer marker (ILS),
IS,ILS Category I,
IT,ILS Category II,
IU,ILS Category III,
IW,Microwave landing system (MLS),
IX,""Locator, outer (ILS)"",
IY,""Locator, middle (ILS)"",
NA,All radio navigation facilities,
NB,Nondirectional radio beacon,
NC,DECCA,
ND,Distance measuring equipment,
NF,Fan marker,
NL,Locator,
NM,VOR/DME,
NN,TACAN,
NO,OMEGA,
NT,VORTAC,
NV,VOR,
NX,Direction finding station,
AA,Minimum altitude,
AC,""Class B, C, D, or E Surface Area"",
AD,Air defense identification zone,
AE,Control area,
AF,Flight information region,
AH,Upper control area,
AL,Minimum usable flight level,
AN,Area navigation route,
AO,Oceanic control area,
AP,Reporting point,
AR,ATS,
AT,Class B Airspace,
AU,Upper flight information region,
AV,Upper advisory area,
AX,Intersection,
AZ,Aerodrome traffic zone,Y
SA,Automatic terminal information service,
SB,ATS reporting office,
SC,Area control centre,
SE,Flight information service,
SF,Aerodrome flight information service,
SL,Flow control centre,
SO,Oceanic area control centres,
SP,Approach control service,
SS,Flight service station,
ST,Aerodrome control tower,
SU,Upper area control centre,
SV,VOLMET broadcast,
SY,Upper advisory service,
PA,Standard instrument arrival,
PB,Standard VFR arrival,
PC,Contingency procedures,
PD,Standard instrument departure,
PE,Standard VFR departure,
PF,Flow control procedure,
PH,Holding procedure,
PI,Instrument approach procedure,
PL,Obstacle clearance limit,
PK,VFR approach procedure,
PM,Aerodrome operating minima,
PN,Noise operating restrictions,
PO,Obstacle clearance altitude and height,
PP,Traffic Procedures,
PR,Radio failure procedure,
PT,Transition altitude,
PU,Missed approach procedure,
PX,Minimum holding altitude,
PZ,ADIZ procedure,
RA,Airspace Restriction,Y
RD,Danger Area,Y
RM,Military operating area
RO,Airspace Restriction Overflying,Y
RP,Prohibited Area,Y
RR,Restricted Area,Y
RT,Temporary Airspace Restriction,Y
WA,Air Display,Y
WB,Aerobatics,Y
WC,Captive Balloon or Kites,Y
WD,Demolition or Explosives,Y
WE,Exercise,Y
WF,Air to Air Refueling,Y
WG,Gliding,Y
WH,Blasting,Y
WJ,Banner or Target Towing,Y
WL,Ascent of Free Balloon,Y
WM,Missile / Gun or Rocket Firing,Y
WO,Laser Emissions and Displays,Y
WP,Parachuting,Y
WR,Radioactive materials / Toxic chemicals,Y
WS,Burning or Blowing Gas,Y
WT,Mass Movement of Aircraft,Y
WU,Unmanned Aircraft (UAS) & Model Aircraft,Y
WV,Formation Flight (Red Arrows),Y
WW,Significant volcanic activity,Y
WY,Aerial survey,Y
WZ,Fireworks,Y
GA,GNSS airfield-specific operations
GW,GNSS area-wide operations
OA,AIS,
OB,Obstacle,Y
OE,Other,
OL,Obstacle Lighting,Y
OR,Other,
XX,Plain Language,Y";


    }
}
