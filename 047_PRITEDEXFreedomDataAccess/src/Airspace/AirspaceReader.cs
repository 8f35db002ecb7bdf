namespace PRITEDEX.Freedom.DataAccess.Airspace
{
    using PRITEDEX.Freedom.Domain;
    using PRITEDEX.Freedom.Drawing;
    using PRITEDEX.Freedom.Projection;
    using PRITEDEX.Freedom.Service;
    using Garvelin.Common;
    using Garvelin.Components.Common;
    using Garvelin.Core;
    using Garvelin.Vector;
    using Garvelin.Vector.Domain;
    using System;
    using System.Collections.Generic;
    using System.IO;

    public partial class AirspaceReader : VectorService<AirspaceDefinition>
    {
        /// <summary>
        /// The shared instance is created at type initialisation. Its first argument is true only
        /// in desktop scope, and its filters are loaded from settings.
        /// </summary>
        public static AirspaceReader Default = new AirspaceReader(SettingsManager.AppScope == AppScope.Desktop, AirspaceFilters.Load());

        public new AirspaceFilters Filters
        {
            // This is null whenever the base filters are not AirspaceFilters.
            get { return base.Filters as AirspaceFilters; }
            set { base.Filters = value; }
        }

        protected override string EntityTypeName { get { return "EntityType.Airspace"; } }

        /// <summary>
        /// Builds the archive from the aviation database only when the output file is missing, as
        /// the airfield and navaid readers do; an existing file is never rebuilt here.
        /// </summary>
        protected override void EnsureVectorDataExists()
        {
            if (!File.Exists(AirspaceVectorDataImporter.GetOutputPath(Freedom.Settings.SystemSettings.Current.VectorDataDirectory)))
            {
                new AirspaceVectorDataImporter(Freedom.Settings.SystemSettings.Current.VectorDataDirectory).Import();
            }
        }

        /// <summary>
        /// Reads airspaces that intersect with the rectangle specified by the given bounds.
        /// </summary>
        /// <param name="latitudeBottom">The minimum latitude of the viewpoint.</param>
        /// <param name="latitudeTop">The maximum latitude of the viewpoint.</param>
        /// <param name="longitudeLeft">The minimum longitude of the viewpoint.</param>
        /// <param name="longitudeRight">The maximum longitude of the viewpoint.</param>
        /// <param name="altitudeTop">The maximum altitude to draw.</param>
        /// <param name="altitudeBottom">The minimum altitude to draw.</param>
        /// <param name="collectionToPopulate">The collection to populate with data read.</param>
        /// <param name="activeAirspaces">The airspaces to include in the result set.</param>
        public void GetAirspaceInRange(float latitudeBottom, float latitudeTop, float longitudeLeft, float longitudeRight, float altitudeTop, float altitudeBottom, [NotNull]AirspaceInfoCollection collectionToPopulate, EnumWrapper activeAirspaces)
        {
            // Style filters are set from activeAirspaces before reading, so only those classes
            // come back.
            Filters.SetStyleFilters(activeAirspaces, false);
            var avws = new List<VectorWrapper<AirspaceDefinition>>();
            // The query rectangle is in longitude/latitude. For example, left 2, right 5, bottom
            // 50, top 52 gives x 2, y 50, width 3, height 2.
            base.GetData(new RectangleF(longitudeLeft, latitudeBottom, longitudeRight - longitudeLeft, latitudeTop - latitudeBottom), Filters, avws); 
            for (int i = 0; i < avws.Count; ++i)
            {
                VectorWrapper<AirspaceDefinition> avw = avws[i];
                AirspaceDefinition avd = avw.WrappedEntity;
                // A failure on one airspace is logged and the loop continues, so one bad record
                // does not drop the rest.
                try
                {
                    if (collectionToPopulate == null)
                    {
                        Logging.Instance.LogInformation("*** GetAirspaceInRange - Collection is NULL on Add ***");    
                    }

                    collectionToPopulate.Add(AirspaceInfoFromAirspaceVectorDefinition(avd, avw));
                }
                catch (Exception e)
                {
                    Logging.Instance.LogInformation("*** GetAirspaceInRange. {0}", avd);
                    Logging.Instance.LogError("*** GetAirspaceInRange. Failed to Add Airspace", e);
                }
            }

            Filters.SetStyleFilters(activeAirspaces, false);
            avws.Clear();           
        }

        [NotNull]
        private static AirspaceInfo AirspaceInfoFromAirspaceVectorDefinition(AirspaceDefinition avd,
                                                                            VectorWrapper<AirspaceDefinition> avw)
        {
            var points = avw.GetAllPoints();
            // The extent corners are projected from spherical Mercator back to latitude/longitude.
            // Left/Bottom gives the minimum corner and Right/Top the maximum.
            var pBL = SphericalMercator.ProjectionToLatLon(avd.ShapeExtent.Left, avd.ShapeExtent.Bottom, true);
            var pTR = SphericalMercator.ProjectionToLatLon(avd.ShapeExtent.Right, avd.ShapeExtent.Top, true);

            // VectorId is taken from the wrapper so the shape can be fetched again through
            // GetPointsInterpolated.
            return new AirspaceInfo(points, 0, avd.Class,
                                    (AirspaceType)avd.Type, avd.Name.ToString(),
                                    avd.Description, avd.TopAltitudeMetres,
                                    avd.BottomAltitudeMetres, avd.AirfieldId,
                                    "", avd.AirfieldIcao.ToString(), avd.OpTime.ToString(),
                                    avd.Agency.ToString(), pBL.Longitude, pTR.Longitude, pBL.Latitude, pTR.Latitude) { VectorId = avw.EntityId };
        }

        /// <summary>
        /// Retrieves the actual list of points defining the given airspace based at the current reading resolution.
        /// </summary>
        /// <param name="vectorId">The ID of the airspace shape to retrieve.</param>
        /// <returns>The list of points defining the airspace shape.</returns>
        [NotNull]
        public List<Location> GetPointsInterpolated(uint vectorId)
        {
            VectorWrapper<AirspaceDefinition> avs = base.GetShape(vectorId);
            // The result depends on the current ZoomLevel, so one id can yield different point
            // counts at different zooms.
            return avs.GetPointsInterpolated(base.ZoomLevel);
        }
    }
}
