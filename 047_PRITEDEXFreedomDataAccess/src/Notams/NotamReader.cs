/*
 * A vector service for NOTAMs that turns each NOTAM's free-text description into a projected shape
 * and paints NOTAM icons after each render. The constructor wires the parts together. It loads the
 * filters and installs the painter factory as the custom render source. It chooses the new or the
 * original shape parser from settings, sets CreateNotamPoints as the loader's wrapper generator,
 * and hooks icon painting to PostRender. Parsers get DangerAreaShapeLoader, so a description that
 * names a danger area can reuse that airspace's outline.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Garvelin.Vector;
using Garvelin.Vector.Domain;
using Garvelin.Vector.Internal;
using Garvelin.Core;
using Garvelin.Common;
using System.IO;
using PRITEDEX.Freedom.DataAccess.Airspace;
using PRITEDEX.Freedom.DataAccess.Mappers;
using PRITEDEX.Freedom.Settings;
using Garvelin.Components.Common;
using Garvelin.Components.Notams;

namespace PRITEDEX.Freedom.DataAccess.Notams
{
    public class NotamReader : VectorService<NotamDefinition>
    {
        readonly INotamShapeParser _notamParser;

        private readonly NotamPainterFactory _painterFactory;
        private readonly NotamDescriptionDecoder _descriptionDecoder;

        #region Filters

        /// <summary>
        /// This hides the base property. The as-cast yields null if the base holds filters of
        /// another type.
        /// </summary>
        public new NotamFilters Filters
        {
            get { return base.Filters as NotamFilters; }
            set { base.Filters = value; }
        }
        #endregion

        #region Construction and loading

        public NotamReader(bool isRenderable)
            : base(new NotamDriver(), isRenderable, 500)
        {
            // The filters must be loaded before the FilterChanged subscription below.
            // CreateNotamPoints also reads ShapedNotams from them.
            Filters = NotamFilters.Load();

            _painterFactory = new NotamPainterFactory();
            CustomRenderSource = _painterFactory;

            if (SettingsManager.UseNewNotamParser == true)
            {
                _notamParser = NotamParserFactory.GetLatestParser(DangerAreaShapeLoader);
            }
            else
            {
                _notamParser = NotamParserFactory.GetOriginalParser(DangerAreaShapeLoader);
            }

            GetLoader().GenerateVectorWrapper = CreateNotamPoints;
            Renderer.PostRender += PaintNotamIcons;
            // Clears queued icons whenever a filter changes, so stale icons are not painted.
            Filters.FilterChanged += (sender, e) => _painterFactory.IconPainter.ClearDeferredPaintIcons();
            
            _descriptionDecoder = new NotamDescriptionDecoder();
        }

        /// <summary>
        /// Returns all points of the first shape the airspace reader finds for the name. It returns
        /// null for a null or empty name, or when nothing matches.
        /// </summary>
        List<Location> DangerAreaShapeLoader(string dangerArea)
        {
            if (!string.IsNullOrEmpty(dangerArea))
            {
                List<VectorWrapper<Airspace.AirspaceDefinition>> dangerAreas = Airspace.AirspaceReader.Default.GetShapes(dangerArea, 1);
                if (dangerAreas.Count > 0)
                {
                    return dangerAreas[0].GetAllPoints();
                }
            }

            return null;
        }

        /// <summary>
        /// The description is flattened first, and each single replace pass halves runs of spaces:
        /// "A\nB   C" becomes "A B  C". It returns null when shaped NOTAMs are switched off.
        /// </summary>
        private VectorWrapper<NotamDefinition> CreateNotamPoints(uint id, NotamDefinition notam, Func<VectorPoint[]> loadPoints)
        {
            if (Filters.ShapedNotams == false)
                return null;

            var description = notam.Description.Replace("\n", " ").Replace("  ", " ");
            Location[] result = _notamParser.GetNotamShape(description);

            // One location cannot form a shape, so results with zero or one point give no wrapper.
            if (result != null && result.Length > 1)
            {
                VectorPoint[] points = new VectorPoint[result.Length];
                for (var index = 0; index < result.Length; index++)
                {
                    Location resLoc = result[index];
                    PrecisionPoint pt = SphericalMercator.LatLonToProjection(resLoc.Latitude, resLoc.Longitude, true);
                    points[index] = new VectorPoint(pt.X, pt.Y);
                }
                return new VectorWrapper<NotamDefinition>(id, notam, points);
            }

            return null;
        }

        /// <summary>
        /// Builds the NOTAM archive only when its output file is missing. Any failure is logged and
        /// does not propagate.
        /// </summary>
        protected override void EnsureVectorDataExists()
        {
            try
            {
                string path = SystemSettings.Current.VectorDataDirectory;

                if (File.Exists(NotamVectorDataImporter.GetOutputPath(path)) == false)
                    new NotamVectorDataImporter(path).Import();
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("Notam import failed.", ex);
            }
        }
        #endregion

        #region Rendering

        protected override string EntityTypeName { get { return "EntityType.Notam"; } }

        #endregion

        #region Icon painting
        /// <summary>
        /// Draws the icons queued by the icon painter once the vector pass has finished.
        /// </summary>
        private void PaintNotamIcons(object sender, VectorRenderer<NotamDefinition>.PostVectorRenderEventArgs e)
        {
            _painterFactory.IconPainter.DeferredPaintIcons(e.Graphics, e.CoordinateConvertor);
        }

        #endregion

        /// <summary>
        /// Decode a NOTAM description.
        /// </summary>
        public DecodedNotam DecodeDescription(string notamDescription)
        {
            return _descriptionDecoder.Decode(notamDescription);
        }

        #region NOTAM Parser

        /// <summary>
        /// Exposes the Notam parser.
        /// </summary>
        public INotamShapeParser NotamParser
        {
            get { return _notamParser; }
        }
        #endregion
    }
}
