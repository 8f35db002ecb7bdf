/*
 * Waypoint subclass for a radio navigation aid that adds a frequency unit, a code and an aid type.
 * The constructor passes zero for the base's altitude and path-order arguments and sets the
 * abbreviation and frequency on base members. Clone copies the base values and then this class's
 * own fields.
 */
namespace Garvelin.Components.Common
{
	using System;

	[Serializable]
	public class NAVAID : Waypoint
	{
		FrequencyUnit _freqType;
		string _icaoCode;
		NAVAIDType _navaidtype;

		internal NAVAID() {}

		public NAVAID(
			int id, string longname, string abbrname,
			decimal frequency, double latitude, double longitude,
			WaypointType type, FrequencyUnit freqtype, string icaoCode, NAVAIDType ntype) : base(id, longname, latitude, longitude, 0, 0, type)
		{
			// Goes through the setter, so any unit other than mHz or kHz is stored as kHz.
			FreqType = freqtype;
			_icaoCode = icaoCode;
			NavAidType = ntype;
			Identification = abbrname;
			// Writes the base class's frequency field directly.
			_frequency = frequency;
		}

		/// <summary>
		/// Builds an empty instance with the internal constructor, copies the base state with
		/// CopyValues, then copies the three local fields. The frequency-unit field is copied
		/// directly, without the setter's coercion.
		/// </summary>
		public override object Clone()
		{
			NAVAID n = new NAVAID();

			CopyValues(n);

			n._freqType = _freqType;
			n._icaoCode = _icaoCode;
			n._navaidtype = _navaidtype;

			return n;
		}

		public FrequencyUnit FreqType
		{
			get { return _freqType; }
			set
			{
				if (value == FrequencyUnit.mHz ||
					value == FrequencyUnit.kHz)
				{
					_freqType = value;
				}
				else
				{
					_freqType = FrequencyUnit.kHz;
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
