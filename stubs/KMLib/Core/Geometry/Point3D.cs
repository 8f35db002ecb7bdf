// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Core.Geometry
{
    /// <summary>
    /// One KML coordinate tuple: X longitude, Y latitude, Z altitude in metres (0 when left out).
    /// </summary>
    public class Point3D
    {
        public Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        /// <summary>
        /// Reads a coordinates text: tuples "lon,lat[,alt]" separated by white space.
        /// </summary>
        public static IList<Point3D> ParseList(string coordinates)
        {
            var points = new List<Point3D>();
            if (string.IsNullOrEmpty(coordinates))
                return points;

            foreach (var tuple in coordinates.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = tuple.Split(',');
                if (parts.Length < 2)
                    continue;
                points.Add(new Point3D(
                    double.Parse(parts[0], CultureInfo.InvariantCulture),
                    double.Parse(parts[1], CultureInfo.InvariantCulture),
                    parts.Length > 2 ? double.Parse(parts[2], CultureInfo.InvariantCulture) : 0));
            }
            return points;
        }
    }
}
