/*
 * Describes a chart set as XML-serializable data, stored in the file named by FILE_NAME, and turns
 * it into a MapSeries with its zoom groups and projection. Ids are not read from the XML. Setting
 * Code looks the code up in a static per-type table, so each new code gets the next number from 1,
 * and a repeated code reuses its number for the life of the process. ToMapSeries needs Groups and
 * Projection set; it converts each MapGroupInfo with ToMapGroup and sorts the result before
 * attaching it.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;

namespace PRITEDEX.Freedom.Domain
{
	[Serializable]
	public class MapInfo
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="MapInfo"/> class.
		/// </summary>
		public MapInfo()
		{
            ChartProvider = ChartProviderType.MapFormatV1;
		}
		#endregion

		#region Fields
		public const string FILE_NAME = "Info.xml";
        /// <summary>
        /// Shared by all MapInfo instances. MapProjectionInfo keeps its own table, so a map and a
        /// projection with the same code can get different ids.
        /// </summary>
        private static readonly Dictionary<string, int> IdMappings = new Dictionary<string, int>();
		private int _id;
		private string _code;
	    #endregion

        #region Properties
        [XmlIgnore]
	    public int Id
	    {
	        get { return _id; }
	        set { _id = value; }
	    }

		public double TopLatitude { get; set; }

		public double BottomLatitude { get; set; }

		public double LeftLongitude { get; set; }

		public double RightLongitude { get; set; }

		public MapProjectionInfo Projection {get; set;}

        public string Code
        {
            get { return _code; }
            set
            {
                if (!IdMappings.ContainsKey(value))
                {
                    // Example: codes A, B, A set in turn get ids 1, 2, 1. A null code throws,
                    // because Dictionary rejects null keys.
                    IdMappings.Add(value, IdMappings.Count + 1);
                }
                _id = IdMappings[value];
                _code = value;
            }
        }

	    public int StartupZoom {get;set;}
		
        public List<MapGroupInfo> Groups {get;set;}

		public MapSeries ToMapSeries()
		{
            MapGroupList groupList = new MapGroupList(Id);

  			Groups.CopyCollectionToCollection(groupList, mgi => mgi.ToMapGroup(Id));
            // Orders the zoom groups by ascending pixel width, so index 0 has the smallest width.
            groupList.Sort((g1, g2) => g1.PixelWidthInMetres.CompareTo(g2.PixelWidthInMetres));

			// Code serves as both the code and the description. The expiry is set a hundred years
			// from now, and the series is not marked as default.
			MapSeries mapSeries = new MapSeries(_id, new Region(LeftLongitude, TopLatitude, RightLongitude, BottomLatitude), false, Projection.Id, DateTime.Now.AddYears(100), Code, Code, "", StartupZoom, Projection.ToMapProjection())
			{
				ZoomLevels = groupList,
				NewChartFormatSupported = true,
                ChartProvider = ChartProvider
			};

			return mapSeries;
		}

        public ChartProviderType ChartProvider {get; set;}
	
	   #endregion
	}

    [Serializable]
	public class MapGroupInfo
	{
		/// <summary>
		/// A static counter shared by every MapGroupInfo. Each ToMapGroup call takes the next
		/// value, so converting the same info twice yields two different group ids.
		/// </summary>
		private static int _nextId = 1;
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="MapGroupInfo"/> class.
		/// </summary>
		public MapGroupInfo()
		{
			
		}

		#endregion

		#region Properties

		public int Id { get; set; }

		public double PixelHeightInMetres { get; set; }

		public double PixelWidthInMetres { get; set; }

		public int ZoomLevel { get; set; }
		#endregion

		public MapGroup ToMapGroup(int mapSeriesId)
		{
			// The Id read from the XML becomes PathId, while the group's own id comes from
			// _nextId.
			return new MapGroup(_nextId++, PixelHeightInMetres, PixelWidthInMetres, ZoomLevel, "", "", mapSeriesId)
			{
				PathId = Id
			};
		}
	}

    [Serializable]
	public class MapProjectionInfo
	{
        private static readonly Dictionary<string, int> IdMappings = new Dictionary<string, int>();
        private string _code;
	    /// <summary>
	    /// Stays int.MinValue until Code is set.
	    /// </summary>
	    private int _id = int.MinValue;

        [XmlIgnore]
	    public int Id
	    {
            get { return _id; }
            set { _id = value; }
	    }

		public double ParallelOne { get; set; }

		public double ParallelTwo { get; set; }

		public double FalseNorthing { get; set; }

		public double FalseEasting { get; set; }

		public string Datum { get; set; }

		public double OriginalLatitude { get; set; }

		public double OriginalLongitude { get; set; }

		public double ScaleFactor { get; set; }

        /// <summary>
        /// Gets or sets the code.
        /// </summary>
        /// <value>The code.</value>
		public string Code
		{
            get { return _code; }
            set
            {
                if (!IdMappings.ContainsKey(value))
                {
                    IdMappings.Add(value, IdMappings.Count + 1);
                }
                _id = IdMappings[value];
                _code = value;
            }
		}

		public string ProjectionType { get; set; }

		public IMapProjection ToMapProjection()
		{
			// Id is only meaningful after Code has been assigned.
			return DomainFactory.GetMapProjection(Id, Code, OriginalLatitude, OriginalLongitude, ParallelOne, ParallelTwo, FalseEasting, FalseNorthing, ScaleFactor, Datum, ProjectionType, null);
		}
	}
}
