/*
 * Serves navaid data to the rest of the program from the vector archive, building that archive on
 * first use if its file is missing. NavaidReader fills a reused list through the base class's
 * GetData or GetShapes and wraps each hit in a NavaidWrapper. NavaidWrapper copies the navaid's
 * fields when it is created and can turn itself into a Waypoint of type NavigationAid. Painting is
 * delegated to NavaidPainterFactory, which is set as the custom render source.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Core;
using Garvelin.Vector;
using Garvelin.Vector.Domain;
using Garvelin.Vector.Internal;
using PRITEDEX.Freedom.DataAccess.Mappers;

namespace PRITEDEX.Freedom.DataAccess.Navaids
{
    public class NavaidReader : VectorService<NavaidDefinition>
    {
        /// <summary>
        /// Shared instance; it is renderable only when the application scope is Server.
        /// </summary>
        public static NavaidReader Default = new NavaidReader(SettingsManager.AppScope == AppScope.Server);

        public NavaidReader(bool isRenderable)
            : base(new StructEntityReader<NavaidDefinition>(new NavaidDefinition().GetStyleMappings()), isRenderable, 300)
        {
            _vectorNavaids = new List<VectorWrapper<NavaidDefinition>>();
            // Filters are loaded once, when the reader is built.
            Filters = NavaidFilters.Load();
            CustomRenderSource = new NavaidPainterFactory();
        }

        protected override void EnsureVectorDataExists()
        {
            // Uses the same output path as the importer, so the import runs only when the archive
            // file is absent.
            if (!File.Exists(NavaidVectorDataImporter.GetOutputPath(Freedom.Settings.SystemSettings.Current.VectorDataDirectory)))
            {
                // The using block disposes the importer and its archive builder once the import is
                // done.
                using (var importer = new NavaidVectorDataImporter(Freedom.Settings.SystemSettings.Current.VectorDataDirectory))
                {
                    importer.Import();
                }
            }
        }

        public NavaidFilters Filters
        {
            // Hides the base property; the 'as' cast gives null if the base holds filters of any
            // other type.
            get { return base.Filters as NavaidFilters; }
            set { base.Filters = value; }
        }

        protected override string EntityTypeName
        {
            get
            {
                return "EntityType.Navaid";
            }
        }

        /// <summary>
        /// Reused buffer that GetData fills; it is cleared before each rectangle query.
        /// </summary>
        private IList<VectorWrapper<NavaidDefinition>> _vectorNavaids;

        
        [NotNull]
        public IList<NavaidWrapper> GetNavaids(float maxLat, float minLat, float maxLon, float minLon)
        {
            try
            {
                // Turns the bounds into a rectangle with x = minLon, y = minLat; for lat 50 to 52
                // and lon 4 to 7 that is (4, 50) with width 3 and height 2.
                return GetNavaidsInRectangle(new Freedom.Drawing.RectangleF(minLon, minLat, maxLon - minLon, maxLat - minLat));
            }
            catch (Exception excep)
            {
                // Errors are logged and an empty list is returned, so callers never get null.
                Logging.Instance.LogError("NavaidReader.GetNavaids()", excep);
                return new List<NavaidWrapper>();
            }
        }


        [NotNull]
        public IList<NavaidWrapper> GetNavaidsInRectangle(Freedom.Drawing.RectangleF rect)
        {
            try
            {
                // Holds a wrapper for each entry GetData put into the buffer, in the same order.
                IList<NavaidWrapper> filteredNavaids = new List<NavaidWrapper>();

                _vectorNavaids.Clear();

                GetData(rect, null, _vectorNavaids);

                for (int i = 0; i < _vectorNavaids.Count; i++)
                {
                    filteredNavaids.Add(new NavaidWrapper(_vectorNavaids[i]));
                }

                return filteredNavaids;
            }
            catch (Exception excep)
            {
                // Failures here are only written to the console and give an empty list.
                Console.WriteLine(excep);
                return new List<NavaidWrapper>();
            }

        }

        public IList<NavaidWrapper> GetNavaids(string search, int max)
        {
            // Text search with at most max results; unlike the rectangle queries it has no catch,
            // so errors reach the caller.
            return GetShapes(search, max).Convert(x => new NavaidWrapper(x));
        }
    }

    public class NavaidWrapper : VectorEntity<NavaidDefinition>
    {
        public readonly int NavaidId;

        public NavaidWrapper([NotNull] VectorWrapper<NavaidDefinition> vectorWrapper)
            :base(vectorWrapper)
        {
            // The values are copied once here; later changes to the wrapped entity are not seen.
            NavaidId = vectorWrapper.WrappedEntity.Id;
            Frequency = vectorWrapper.WrappedEntity.Frequency;
            FrequencyUnit = vectorWrapper.WrappedEntity.FrequencyUnit;
            IcaoCode = vectorWrapper.WrappedEntity.IcaoCode.ToString();
            NavaidType = vectorWrapper.WrappedEntity.NavaidType;
            Name = vectorWrapper.WrappedEntity.Name;
            Identifier = vectorWrapper.WrappedEntity.NameAbbr;
        }

        /// <summary>
        /// Identifier and Name have public setters, so ToWaypoint uses whatever they hold at the
        /// time it runs.
        /// </summary>
        public string Identifier { get; set; }

        public string Name { get; set; }

        public decimal Frequency { get; private set; }

        public FrequencyUnit FrequencyUnit { get; private set; }

        public string IcaoCode { get; private set; }

        public NAVAIDType NavaidType { get; private set; }

        [NotNull]
        public override Waypoint ToWaypoint()
        {
            // The base class builds the waypoint first; id, type, name and identification are then
            // overwritten from this navaid.
            var waypoint = base.ToWaypoint();
            waypoint.Id = NavaidId;
            waypoint.Type = WaypointType.NavigationAid;
            waypoint.Name = Name;
            waypoint.Identification = Identifier;
            return waypoint;
        }

        public override string ToString()
        {
            return string.Format("[NavaidWrapper: Identifier={0}, Name={1}, Frequency={2}, FrequencyUnit={3}, IcaoCode={4}, NavaidType={5}]", Identifier, Name, Frequency, FrequencyUnit, IcaoCode, NavaidType);
        }
    }
}
