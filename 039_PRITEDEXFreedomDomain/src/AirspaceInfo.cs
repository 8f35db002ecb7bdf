/*
 * Holds one airspace: its outline as a list of Locations, its class, type, names and ICAO,
 * operation time and agency text, and a bounding Region whose two corners carry the lateral bounds
 * and the top and bottom altitudes. The longest constructor is the one the others chain to,
 * filling missing text with empty strings and missing bounds with zero, while the two short
 * constructors build a Region with both corners at zero. The altitude, latitude and longitude
 * properties have no fields of their own; they read and write straight through to the Region
 * corners, so assigning a new Region changes all of them at once. Map tiles are held separately
 * and must be assigned before any tile lookup.
 */
using System;
using System.Collections.Generic;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Projection;

namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// An airspace as defined by a set of points.
    /// </summary>
    public class AirspaceInfo
    {
        /// <summary>
        /// Constructor that is useful for building in-memory airspace.
        /// </summary>
        /// <param name="description"></param>
        /// <param name="airspaceClass"></param>
        public AirspaceInfo(string description, AirspaceClass airspaceClass)
        {
            // Leaves ID at zero and Name null, so UniqueId reduces to the description. The outline
            // starts as an empty list that can be filled through Points.
            Description = description;
            Class = airspaceClass;
            _points = new List<Location>();
            Region = new Region(new Location(0, 0, 0), new Location(0, 0, 0));
        }

        /// <summary>
        /// Constructor that is useful for building in-memory airspace.
        /// </summary>
        /// <param name="pc"></param>
        /// <param name="id"></param>
        public AirspaceInfo([NotNull]IList<Location> pc, int id)
        {
            // Keeps the caller's list itself as the outline, so later changes to that list show
            // through Points. Class, Name and Description stay at their defaults.
            _points = pc;
            ID = id;
            Region = new Region(new Location(0, 0, 0), new Location(0, 0, 0));
        }


        /// <summary>
        /// Copies the scalar fields of info but takes a new outline. The altitudes pass through int
        /// casts, so fractional metres are truncated, e.g. a top of 1524.6 becomes 1524. MapTiles,
        /// LastUsed and VectorId are not carried over.
        /// </summary>
        public AirspaceInfo([NotNull]AirspaceInfo info, [NotNull]IList<Location> pc) : this(pc, info.ID, info.Class, info.Type, info.Name, info.Description, (int)info.TopAltitudeMetres, (int)info.BottomAltitudeMetres, info.AirfieldId, info.CountryICAO, info.AirfieldICAO, info.OperationTime, info.Agency, info.LongitudeLeft, info.LongitudeRight, info.LatitudeTop, info.LatitudeBottom)
        {}

        /// <summary>
        /// Type becomes Unknown, the ICAO, operation time and agency strings become empty, and all
        /// four lateral bounds are zero.
        /// </summary>
        public AirspaceInfo([NotNull]IList<Location> coordinates, int id, AirspaceClass airspClass,
                            [NotNull]string name, [NotNull]string description, int topAltitude, int bottomAltitude,
                            int airfieldId)
            : this(coordinates, id, airspClass, AirspaceType.Unknown, name, description, topAltitude, bottomAltitude, airfieldId, String.Empty, String.Empty, String.Empty, String.Empty, 0, 0, 0, 0)
        { }

        /// <summary>
        /// Same defaults as the overload above, but the four float bounds are kept and widened to
        /// double.
        /// </summary>
        public AirspaceInfo([NotNull]IList<Location> coordinates, int id, AirspaceClass airspClass,
                            [NotNull]string name, [NotNull]string description, int topAltitude, int bottomAltitude,
                            int airfieldId, float longitudeLeft, float longitudeRight, float latitudeTop, float latitudeBottom)
            : this(coordinates, id, airspClass, AirspaceType.Unknown, name, description, topAltitude, bottomAltitude, airfieldId, String.Empty, String.Empty, String.Empty, String.Empty, longitudeLeft, longitudeRight, latitudeTop, latitudeBottom)
        { }

        public AirspaceInfo([NotNull]IList<Location> coordinates, int id, AirspaceClass airspClass, AirspaceType airspType,
                           [NotNull]string name, [NotNull]string description, int topAltitude, int bottomAltitude,
                            int airfieldId, [NotNull]string countryIcao, [NotNull]string airfieldIcao, [NotNull]string operationTime, [NotNull]string agency,
                            double longitudeLeft, double longitudeRight, double latitudeTop, double latitudeBottom)
        {
            _points = coordinates;
            ID = id;
            Class = airspClass;
            Type = airspType;
            Name = name;
            Description = description;
            // The first corner takes the top latitude, left longitude and top altitude, and the
            // second takes the bottom latitude, right longitude and bottom altitude. The
            // properties below expect this split: they read TopNorthWest for the top and left
            // bounds and BottomSouthEast for the bottom and right bounds.
            _region = new Region(new Location(latitudeTop, longitudeLeft, topAltitude), new Location(latitudeBottom, longitudeRight, bottomAltitude));
            AirfieldId = airfieldId;
            CountryICAO = countryIcao;
            AirfieldICAO = airfieldIcao;
            OperationTime = operationTime;
            Agency = agency;
        }



        [NotNull]
        private readonly IList<Location> _points;
        private Region _region;
        private MapTileList _tiles;

        #region [Public Properties...]

        public MapTileList MapTiles
        {
            get { return _tiles; }
            set { _tiles = value; }
        }

        [NotNull]
        public IList<Location> Points
        {
            get
            {
                return _points;
            }
        }

        public int ID { get; set; }

        public AirspaceClass Class { get; set; }
        public AirspaceType Type { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Region Region { get { return _region; } set { _region = value; } }

        /// <summary>
        /// Integer view of the top altitude. Reading truncates the float, e.g. 914.9 reads as 914.
        /// </summary>
        [Obsolete("Replaced by TopAltitudeMetres")]
        public int TopALt
        {
            get { return (int)_region.TopNorthWest.AltitudeMetres; }
            set { _region.TopNorthWest.AltitudeMetres = value; }
        }

        public float TopAltitudeMetres
        {
            get { return _region.TopNorthWest.AltitudeMetres; }
            set { _region.TopNorthWest.AltitudeMetres = value; }
        }

        /// <summary>
        /// Although typed double, the getter casts through int, so 152.7 reads back as 152.0. The
        /// setter narrows the value to float.
        /// </summary>
        [Obsolete("Replaced by BottomAltitudeMetres")]
        public double BotAlt
        {
            get { return (int)_region.BottomSouthEast.AltitudeMetres; }
            set { _region.BottomSouthEast.AltitudeMetres = (float)value; }
        }

        public float BottomAltitudeMetres
        {
            get { return _region.BottomSouthEast.AltitudeMetres; }
            set { _region.BottomSouthEast.AltitudeMetres = value; }
        }

        public int AirfieldId { get; set; }

        /// <summary>
        /// The left and top bounds live on TopNorthWest and the right and bottom bounds on
        /// BottomSouthEast, accessed through their X and Y.
        /// </summary>
        public double LongitudeLeft { get { return _region.TopNorthWest.X; } set { _region.TopNorthWest.X = value; } }
        public double LongitudeRight { get { return _region.BottomSouthEast.X; } set { _region.BottomSouthEast.X = value; } }
        public double LatitudeTop { get { return _region.TopNorthWest.Y; } set { _region.TopNorthWest.Y = value; } }
        public double LatitudeBottom { get { return _region.BottomSouthEast.Y; } set { _region.BottomSouthEast.Y = value; } }

        public string CountryICAO { get; set; }
        public string AirfieldICAO { get; set; }

        public string OperationTime { get; set; }
        public string Agency { get; set; }
        #endregion [Public Properties...]

        /// <summary>
        /// Requires MapTiles to have been assigned, because no constructor sets it.
        /// </summary>
        public bool ContainsMapTile(MapTile map)
        {
            return _tiles.Find(map) != null;
        }

        #region [IKeyValuePair Members]

        /// <summary>
        /// Key returns ID and Value returns the instance itself, so the object can serve as its own
        /// keyed entry.
        /// </summary>
        public int Key
        {
            get { return ID; }
        }

        [NotNull]
        public AirspaceInfo Value
        {
            get { return this; }
        }

        #endregion

        #region [IProduct Members]

        /// <summary>
        /// Always true. Reload always reports false, and Dispose has nothing to release.
        /// </summary>
        public bool Valid
        {
            get { return true; }
        }

        public int LastUsed { get; set; }
        public bool Reload()
        {
            return false;
        }

        #endregion

        #region [IDisposable Members]

        public void Dispose()
        {
        }

        #endregion

        /// <summary>
        /// Name and Description joined with no separator. A null part contributes nothing, since C#
        /// string concatenation treats null as empty.
        /// </summary>
        public string UniqueId
        {
            get { return Name + Description; }
        }

        /// <summary>
        /// Example: Description "CTR", bottom 0 and top 1500 give "CTR 0 - 1500". The altitudes use
        /// the current culture's float formatting.
        /// </summary>
        public override string ToString()
        {
            return Description + " " + BottomAltitudeMetres.ToString() + " - " + TopAltitudeMetres.ToString();
        }

        public uint VectorId { get; set; }
    }
}
