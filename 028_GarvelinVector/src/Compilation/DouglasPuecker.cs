/*
 * Simplifies a point sequence with Douglas-Peucker splitting, giving each point an
 * InterpolationRating, the lowest zoom at which it is drawn, under a tolerance that halves per
 * zoom level. The public ReducePoints removes repeated neighbours, runs the recursive overload
 * once per zoom from MAX_ZOOM down, and drops points never chosen. It then sets the offsets and
 * returns the kept count for the caller to trim to.
 */
using System;
using System.Runtime.CompilerServices;

namespace Garvelin.Vector.Compilation {

    /// <summary>
    /// Reduces point data via Level Of Detail(LOD)
    /// </summary>
    internal static class DouglasPuecker {
        // ReSharper disable once InconsistentNaming
        public const int MAX_ZOOM = 20;

        public static int ReducePoints(VectorPoint[] points) {
            int count = points.Length;
            if (count < 3) {
                return points.Length;
            }

            //remove any duplicate end points
            int index1 = count - 1;
            // Compares each point with its predecessor, and point 0 with the last, then deletes
            // the predecessor on a match, so a closing point equal to point 0 is dropped. After a
            // deletion at point 0, index0 becomes -1 and the update wraps it to a new comparison
            // with the new last point.
            for (int index0 = 0; index0 < count && index0 != index1; index1 = index0++ < 0 ? count - 1 : index0 - 1) {
                // 21 is MAX_ZOOM + 1, meaning not yet chosen at any zoom.
                points[index0].InterpolationRating = 21;

                if (points[index0].X == points[index1].X && points[index0].Y == points[index1].Y) {
                    for (int i = index1 + 1; i < count; i++) {
                        points[i - 1] = points[i];
                    }

                    count--;
                    index0--;
                }
            }

            // Each pass considers only points promoted in the previous pass, so a rating ends at
            // the lowest zoom where the point was still chosen. The two ends drop by one per pass,
            // from 21 to 0.
            for (int zoom = MAX_ZOOM; zoom >= 0; zoom--) {
                points[0].InterpolationRating--;
                points[count - 1].InterpolationRating--;

                ReducePoints(points, 0, count - 1, zoom);
            }

            int n = 0;
            for (int i = 0; i < count; i++) {
                // Points still at 21 were never chosen and are dropped.
                if (points[i].InterpolationRating <= MAX_ZOOM) {
                    points[n++] = points[i];
                }
            }

            //calculate the 'jump' to the next point that is to be displayed
            for (int i = 0; i < n; i++) {
                ushort pJump;

                // Counts forward to the next point rated at or below this one, or to the end.
                // Example: ratings 0, 15, 12, 0 give offsets 3, 1, 1, 1.
                for (pJump = 1; i + pJump < n && points[i + pJump].InterpolationRating > points[i].InterpolationRating; pJump++)
                    ;
                points[i].InterpolationOffset = pJump;
            }

            return n;
        }

        private static void ReducePoints(VectorPoint[] points, int firstIndex, int lastIndex, int level) {
            // Equals 2^(10 - level): 1/1024 at zoom 20, 1 at zoom 10, 1024 at zoom 0.
            double dThreshold = Math.Pow(2, 18) / (Math.Pow(2, level) * 256);
            VectorPoint p = points[firstIndex];
            VectorPoint q = points[lastIndex];
            //dMm -> y = Mx + a
            double m = (p.Y - q.Y) / (p.X - q.X);
            double a = p.Y - m * p.X;

            double distMax = 0;
            int maxIndex = -1;

            for (int i = firstIndex + 1; i < lastIndex; i++) {
                VectorPoint pPointTest = points[i];
                if (pPointTest.InterpolationRating == level + 1) {
                    double distance;

                    // A near-flat chord uses the vertical gap, and a vertical or zero-length chord
                    // (infinite or NaN slope) uses the horizontal gap. Otherwise the distance is
                    // measured to the foot of the perpendicular.
                    if (Math.Abs(m) < 0.000001) {
                        distance = DistanceBetween(p.Y, pPointTest.X, pPointTest.Y, pPointTest.X);
                    } else if (double.IsNaN(m) || double.IsInfinity(m)) {
                        distance = DistanceBetween(pPointTest.Y, p.X, pPointTest.Y, pPointTest.X);
                    } else {
                        //dM1 -> y = mx + c
                        double m1 = -1 / m;
                        double c1 = pPointTest.Y - m1 * pPointTest.X;
                        //(c1-a)/(m-m1) is x from the previous two edges

                        double x = (a - c1) / (m1 - m);

                        distance = DistanceBetween(m * x + a, x, pPointTest.Y, pPointTest.X);
                    }

                    if (distance > distMax) {
                        distMax = distance;
                        maxIndex = i;
                    }
                }
            }
            if (distMax > dThreshold) {
                points[maxIndex].InterpolationRating--;
                ReducePoints(points, firstIndex, maxIndex, level);
                ReducePoints(points, maxIndex, lastIndex, level);
            }
        }

        private static double DistanceBetween(double y1, double x1, double y2, double x2) {
            return Math.Sqrt(((y1 - y2) * (y1 - y2)) + ((x2 - x1) * (x2 - x1)));
        }
    }
}
