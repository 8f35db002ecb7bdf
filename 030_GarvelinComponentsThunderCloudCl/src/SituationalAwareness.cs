/*
 * Acts as the XML root that gathers indirect-fire elements, obstacles, NBC missions, control
 * measures and plan names into lists. Its static GetLocationBounds overloads form the shared
 * geometry used by each element's GetBoundingRect. The circle form calls the oriented-rectangle
 * form, which projects four corners and calls the point-list form. All results use X = longitude
 * and Y = latitude.
 */
using Garvelin.Components.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;

namespace Garvelin.Components.ThunderCloud.Client
{
    public class SituationalAwareness
	{
		[XmlArray("indirectfire"), XmlArrayItem("indirectfireelement")]
		public List<IndirectFireElement> IndirectFireElements { get; set; }
		[XmlArray("obstacles"), XmlArrayItem("obstacle")]
		public List<Obstacle> Obstacles { get; set; }
		[XmlArray("nbcmissions"), XmlArrayItem("nbcmission")]
		public List<NbcMission> NbcMissions { get; set; }
		[XmlArray("controlmeasures"), XmlArrayItem("controlmeasure")]
		public List<ControlMeasure> ControlMeasures { get; set; }
        [XmlArray("plannames"), XmlArrayItem("planname")]
        public List<PlanName> PlanNames { get; set; }

		/// <summary>
        /// Calculates a bounding rect centered on a location
        /// </summary>
        /// <param name="loc">Location</param>
        /// <param name="width">Meters</param>
        /// <param name="height">Meters</param>
        /// <param name="orient">Degrees</param>
        /// <returns>Calculated bounding rectangle</returns>
        public static RectangleF GetLocationBounds(Location loc, float width, float height, float orient)
        {
            // The angle between the rectangle's height axis and its corner diagonal. For example,
            // width = height = 200 gives 45°, so the corners lie at orient −45, +45, 225 and 135
            // degrees.
            float bearingOffset =
                            (float)CalculationService.ToDegrees(Math.Atan(width / height));
            // Half the diagonal, so each corner sits that far from the centre. For the 200 × 200
            // example, this is about 141.4 m.
            Distance dist = new Distance((float)Math.Sqrt(width*width+height*height) / 2,
                DistanceUnit.Metres);
            Location neTarg = CalculationService.PointAtBearingFrom(loc,
                new Bearing(-bearingOffset + orient, BearingUnit.Degrees), dist);
            Location seTarg = CalculationService.PointAtBearingFrom(loc,
                new Bearing(bearingOffset + orient, BearingUnit.Degrees), dist);
            Location swTarg = CalculationService.PointAtBearingFrom(loc,
                new Bearing(180f + bearingOffset + orient, BearingUnit.Degrees), dist);
            Location nwTarg = CalculationService.PointAtBearingFrom(loc,
                new Bearing(180f - bearingOffset + orient, BearingUnit.Degrees), dist);
            return GetLocationBounds(new List<PointF>()
            {
                new PointF((float)neTarg.Longitude, (float)neTarg.Latitude),
                new PointF((float)seTarg.Longitude, (float)seTarg.Latitude),
                new PointF((float)swTarg.Longitude, (float)swTarg.Latitude),
                new PointF((float)nwTarg.Longitude, (float)nwTarg.Latitude)
            });
        }

        /// <summary>
        /// Calculates a bounding rect for a set of points
        /// </summary>
        /// <param name="points">PointF list (X=Lon, Y=Lat)</param>
        /// <returns>Calculated bounding rectangle</returns>
        public static RectangleF GetLocationBounds(List<PointF> points)
        {
            // min.Y starts low and keeps the largest latitude, and max.Y starts high and keeps the
            // smallest. Despite their names, min.Y is the northern edge and max.Y is the southern
            // edge.
            PointF min = new PointF(float.MaxValue, float.MinValue);
            PointF max = new PointF(float.MinValue, float.MaxValue);

            foreach (PointF p in points)
            {
                if (p.X < min.X) min.X = p.X;
                if (p.X > max.X) max.X = p.X;

                if (p.Y > min.Y) min.Y = p.Y;
                if (p.Y < max.Y) max.Y = p.Y;
            }

            // The rectangle starts at the western longitude and southern latitude. Its width and
            // height are the longitude and latitude spans. An empty list gives a rectangle at
            // float.MaxValue with negative, non-finite size.
            return new RectangleF(new PointF(min.X, max.Y),
                new SizeF(max.X - min.X, min.Y - max.Y));
        }

        /// <summary>
        /// Calculates a bounding rect centered on a location
        /// </summary>
        /// <param name="loc">Location</param>
        /// <param name="radius">Meters</param>
        /// <returns>Calculated bounding rectangle</returns>
        public static RectangleF GetLocationBounds (Location loc, float radius)
        {
            // Treats the circle as an unrotated square of side 2×radius, so the box covers the
            // whole circle.
            return GetLocationBounds(loc, radius * 2, radius * 2, 0);
        }
    }
}
