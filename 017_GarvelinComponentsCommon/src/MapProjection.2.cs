/*
 * Abstract base for a map projection. It holds identity and map-group data plus projection
 * parameters (origin, two parallels, false easting and northing, scale factor, datum, type) and
 * exposes them mostly read-only. Derived classes supply the coordinate conversions through the
 * three abstract methods. Each constructor sets only its own subset of fields; the rest keep their
 * defaults of 0, null or false. The class also serves as a listable item: Text is the code, State
 * is the default flag, and AdditionalText is always empty.
 */
using System;

namespace Garvelin.Components.Common
{
	public abstract class MapProjection : IMapProjection, IListableItem
	{
		int _id;
		string _code;
		double _originalLatitude;
		double _originalLongitude;
		double _parallelOne;
		double _parallelTwo;
		double _falseEasting;
		double _falseNorthing;
		double _scaleFactor;
		string _datum;
		string _type;
		string _defaultMapSeriesCode;
		string _mapGroupCode;
		int _mapGroupId;
		bool _isUpdated;

		string _imageSource;
		// IListableItem implementation
		bool _isDefault;

		/// <summary>
		/// The three conversions are defined entirely by derived classes. Note the argument order:
		/// this one takes x, y, while ProjectionToGeodetic takes lon, lat.
		/// </summary>
		public abstract Location GeodeticToProjection(double x, double y);
		public abstract PrecisionPoint ProjectionToGeodetic(double lon, double lat);
		public abstract PrecisionPoint FromSphericalMercator(double x, double y);

		/// <summary>
		/// Sets only the id and map group, so Code, ToString and Text return null for this
		/// instance.
		/// </summary>
		public MapProjection(int id, string mapGroupCode, int mapGroupId)
		{
			_id = id;
			_mapGroupCode = mapGroupCode;
			_mapGroupId = mapGroupId;
		}

		public MapProjection(int id, string code)
		{
			_id = id;
			_code = code;
		}

		public MapProjection(int id, string code, string imageSource)
		{
			_id = id;
			_code = code;
			_imageSource = imageSource;
		}

		/// <summary>
		/// The only constructor that sets the projection parameters. It leaves the map group and
		/// image source unset.
		/// </summary>
		public MapProjection(
			int id, string code, double originalLatitude, double originalLongitude,
			double parallelOne, double parallelTwo,
			double falseEasting, double falseNorthing, double scaleFactor,
			string datum, string type, string defaultMapSeriesCode)
		{
			_code = code;
			_originalLatitude = originalLatitude;
			_originalLongitude = originalLongitude;
			_parallelOne = parallelOne;
			_parallelTwo = parallelTwo;
			_falseEasting = falseEasting;
			_falseNorthing = falseNorthing;
			_scaleFactor = scaleFactor;
			_datum = datum;
			_type = type;
			_id = id;
			_defaultMapSeriesCode = defaultMapSeriesCode;
		}

		public int Id
		{
			get { return _id; }
		}

		public string Code
		{
			get { return _code; }
		}

		public double OriginalLatitude
		{
			get { return _originalLatitude; }
		}

		public double OriginalLongitude
		{
			get { return _originalLongitude; }
		}

		public double ParallelOne
		{
			get { return _parallelOne; }
		}

		public double ParallelTwo
		{
			get { return _parallelTwo; }
		}

		public double FalseEasting
		{
			get { return _falseEasting; }
		}

		public double FalseNorthing
		{
			get { return _falseNorthing; }
		}

		public double ScaleFactor
		{
			get { return _scaleFactor; }
		}

		public string MapGroupCode
		{
			get { return _mapGroupCode; }
		}

		public int MapGroupId
		{
			get { return _mapGroupId; }
		}

		/// <summary>
		/// IsUpdated, Text and State are the only members that can be changed after construction.
		/// </summary>
		public bool IsUpdated
		{
			get { return _isUpdated; ; }
			set { _isUpdated = value; }
		}

		public string Datum
		{
			get { return _datum; }
		}

		public string Type
		{
			get { return _type; }
		}

		public string ImageSource
		{
			get { return _imageSource; }
		}

		public string DefaultMapSeriesCode
		{
			get { return _defaultMapSeriesCode; }
		}

		public bool IsUserVisible { get { return true; } }

		/// <summary>
		/// Writes the same field as Code, so setting Text also changes Code and ToString.
		/// </summary>
		public string Text { get { return _code; } set { _code = value; } }

		/// <summary>
		/// Backs the default flag from the listable-item contract.
		/// </summary>
		public bool State { get { return _isDefault; } set { _isDefault = value; } }

		/// <summary>
		/// Always reads empty. Any assignment throws NotImplementedException.
		/// </summary>
		public string AdditionalText { get { return string.Empty; } set { throw new NotImplementedException("MapProjection has no other info"); } }

		public override string ToString()
		{
			return _code;
		}
	}
}
