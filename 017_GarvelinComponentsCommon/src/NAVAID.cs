/*
 * Extends Waypoint with navigation-aid details: a frequency unit, an ICAO code and a NAVAIDType.
 * The frequency unit is limited to mHz or kHz, and Clone copies the base values before the fields
 * declared here.
 */
using System;

namespace Garvelin.Components.Common
{
    [Serializable]
    public class NAVAID : Waypoint
    {
        private FrequencyUnit _freqType;
        private string _icaoCode;
        private NAVAIDType _navaidtype;

        /// <summary>
        /// Clone uses this parameterless constructor and fills in the fields afterwards.
        /// </summary>
        internal NAVAID()
        {
        }

        /// <summary>
        /// Altitude and path order are passed to the base as zero, and the frequency goes into the
        /// inherited _frequency field.
        /// </summary>
        public NAVAID(int id, string longname, string abbrname, decimal frequency, double latitude, double longitude,
                      WaypointType type, FrequencyUnit freqtype, string icaoCode, NAVAIDType ntype)
            : base(id, longname, latitude, longitude, 0.0f, 0, type)
        {
            FreqType = freqtype;
            _icaoCode = icaoCode;
            NavAidType = ntype;
            Identification = abbrname;
            _frequency = frequency;
        }

        public override object Clone()
        {
            var clone = new NAVAID();

            CopyValues(clone);

            // The fields are assigned directly, which bypasses the FreqType setter and copies the
            // stored unit unchanged.
            clone._freqType = _freqType;
            clone._icaoCode = _icaoCode;
            clone._navaidtype = _navaidtype;

            return clone;
        }

        public FrequencyUnit FreqType
        {
            get { return _freqType; }
            set
            {
                // Any unit other than mHz or kHz is stored as kHz.
                if (value != FrequencyUnit.mHz && value != FrequencyUnit.kHz)
                {
                    _freqType = FrequencyUnit.kHz;
                }
                else
                {
                    _freqType = value;
                }
            }
        }

        public string IcaoCode
        {
            get { return _icaoCode; }
            set { _icaoCode = value; }
        }

        public NAVAIDType NavAidType
        {
            get { return _navaidtype; }
            set { _navaidtype = value; }
        }
    }
}
