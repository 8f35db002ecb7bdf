/*
 * Waypoint subclass for a postcode. It passes the postcode text as the waypoint name and adds a
 * read-only country. Clone copies the base values and the country.
 */
namespace Garvelin.Components.Common
{
	using System;

	[Serializable]
	public class Postcode : Waypoint, IPostcode
	{
		CountryType _country;

		internal Postcode() {}

		public Postcode(int id, double latitude, double longitude, float altitude, string postcode, CountryType country, WaypointType type, int pathOrder)
			: base(id, postcode, latitude, longitude, altitude, pathOrder, type)
		{
			_country = country;
		}


		public CountryType Country
		{
			get { return _country; }
		}

		/// <summary>
		/// Uses the internal constructor, copies base state with CopyValues, then sets the country
		/// field directly because it has no setter.
		/// </summary>
		public override object Clone()
		{
			var p = new Postcode();

			CopyValues(p);

			p._country = _country;

			return p;
		}
	}
}
