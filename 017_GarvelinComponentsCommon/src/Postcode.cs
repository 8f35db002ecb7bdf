using System;

namespace Garvelin.Components.Common
{
    [Serializable]
    public class Postcode : Waypoint, IPostcode, IWaypoint, ICloneable
    {
        private CountryType _country;

        /// <summary>
        /// Only for Clone, which fills the fields afterwards.
        /// </summary>
        internal Postcode()
        {

        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Postcode"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="latitude">The latitude.</param>
        /// <param name="longitude">The longitude.</param>
        /// <param name="altitude">The altitude.</param>
        /// <param name="postcode">The postcode.</param>
        /// <param name="country">The country.</param>
        /// <param name="pathOrder">The path order.</param>
        /// <param name="type">The type.</param>
        public Postcode(int id, double latitude, double longitude, float altitude, string postcode, CountryType country, WaypointType type, int pathOrder)
            : base(id, postcode, latitude, longitude, altitude, pathOrder, type)
        {
            // The postcode text becomes the waypoint name. The base takes pathOrder before type,
            // the reverse of this constructor's order. Country has no setter, so only this and
            // Clone assign it.
            _country = country;
        }

        /// <summary>
        /// Gets the country.
        /// </summary>
        /// <value>
        /// The country.
        /// </value>
        public CountryType Country
        {
            get
            {
                return _country;
            }
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            var clone = new Postcode();
            // Base-class state is copied first, then the country, which CopyValues cannot reach.
            CopyValues(clone);
            clone._country = _country;
            return clone;
        }
    }
}
