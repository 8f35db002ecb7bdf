// Stand-in for the DotNetCoords library (not served by NuGet): the generic base of its datums,
// which gives each datum its one instance (Datum<WGS84Datum>.Instance).
using System;

namespace DotNetCoords.Datum
{
    /// <summary>
    /// A datum with a single shared instance.
    /// </summary>
    public abstract class Datum<T> : Datum where T : Datum<T>
    {
        private static T s_instance;

        protected Datum(string name, string geographicWkt)
            : base(name, geographicWkt)
        {
        }

        public static T Instance
        {
            get { return s_instance ?? (s_instance = (T)Activator.CreateInstance(typeof(T), true)); }
        }
    }
}
