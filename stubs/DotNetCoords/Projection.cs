// Stand-in for the DotNetCoords library (not served by NuGet): the projection arithmetic behind
// its grid references, handed to the ProjNET package.
using System.Collections.Generic;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace DotNetCoords
{
    /// <summary>
    /// Transforms between a datum's latitude/longitude and a projected grid (easting, northing in
    /// metres), with the datum shift the two WKT texts imply. Transformations are built once per
    /// pair.
    /// </summary>
    internal static class Projection
    {
        private static readonly CoordinateSystemFactory s_systems = new CoordinateSystemFactory();
        private static readonly CoordinateTransformationFactory s_transforms = new CoordinateTransformationFactory();
        private static readonly Dictionary<string, MathTransform> s_cache = new Dictionary<string, MathTransform>();

        /// <summary>Latitude/longitude in the datum of geographicWkt to easting and northing.</summary>
        public static double[] ToGrid(string geographicWkt, string projectedWkt, double latitude, double longitude)
        {
            return Get(geographicWkt, projectedWkt, false).Transform(new[] { longitude, latitude });
        }

        /// <summary>Easting and northing to latitude/longitude in the datum of geographicWkt: {lat, lon}.</summary>
        public static double[] FromGrid(string geographicWkt, string projectedWkt, double easting, double northing)
        {
            double[] lonLat = Get(geographicWkt, projectedWkt, true).Transform(new[] { easting, northing });
            return new[] { lonLat[1], lonLat[0] };
        }

        /// <summary>Latitude/longitude from the datum of fromWkt to that of toWkt: {lat, lon}.</summary>
        public static double[] ToDatum(string fromWkt, string toWkt, double latitude, double longitude)
        {
            double[] lonLat = Get(fromWkt, toWkt, false).Transform(new[] { longitude, latitude });
            return new[] { lonLat[1], lonLat[0] };
        }

        private static MathTransform Get(string geographicWkt, string projectedWkt, bool inverse)
        {
            string key = (inverse ? "-" : "+") + geographicWkt + projectedWkt;
            lock (s_cache)
            {
                MathTransform transform;
                if (!s_cache.TryGetValue(key, out transform))
                {
                    CoordinateSystem geographic = s_systems.CreateFromWkt(geographicWkt);
                    CoordinateSystem projected = s_systems.CreateFromWkt(projectedWkt);
                    transform = inverse
                        ? s_transforms.CreateFromCoordinateSystems(projected, geographic).MathTransform
                        : s_transforms.CreateFromCoordinateSystems(geographic, projected).MathTransform;
                    s_cache[key] = transform;
                }
                return transform;
            }
        }
    }
}
