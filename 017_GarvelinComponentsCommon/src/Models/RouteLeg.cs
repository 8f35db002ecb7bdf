/*
 * A route leg between two waypoints that derives its direction of travel in longitude and a
 * bounding region, taking the shorter way round across the 180° meridian.
 */
using System;

namespace Garvelin.Components.Common.Models
{
    public class RouteLeg
    {
        public Waypoint Start { get; private set; }

        public Waypoint End { get; private set; }
        public int Index { get; private set; }

        public RouteLeg(Waypoint start, Waypoint end, int index)
        {
            Start = start;
            End = end;
            Index = index;
        }

        public Region Region
        {
            get
            {
                // lat1 is the northern edge. Longitudes are ordered so that long1 is the edge the
                // leg heads east from: End for a westward leg, otherwise Start.
                Double lat1 = Math.Max(Start.Latitude, End.Latitude);
                Double lat2 = Math.Min(Start.Latitude, End.Latitude);
                Double long1, long2;

                if (LongitudeDirection == LongitudeDirection.West)
                {
                    long1 = End.Longitude;
                    long2 = Start.Longitude;
                }
                else
                {
                    long1 = Start.Longitude;
                    long2 = End.Longitude;
                }

                var l1 = new Location(lat1, long1, 0f);
                var l2 = new Location(lat2, long2, 0f);

                return new Region(l1, l2);
            }
        }

        public LongitudeDirection LongitudeDirection
        {
            get
            {
                double diff = End.Longitude - Start.Longitude;

                if (diff == 0)
                {
                    return LongitudeDirection.None;
                }

                var sign = Math.Sign(diff);

                // A gap over 180° means the shorter path crosses the 180° meridian, so the
                // direction flips: Start 170 to End -170 gives diff -340, and sign becomes +1,
                // East. A gap of exactly 180 is not flipped.
                if (Math.Abs(diff) > 180)
                {
                    sign = -sign;
                }

                if (sign <= 0)
                {
                    return LongitudeDirection.West;
                }

                return LongitudeDirection.East;
            }
        }

        public override string ToString() => $"{Start.Name} -> {End.Name}";
    }
}
