/*
 * Models a map point of interest in three layered versions. The base class holds title, type,
 * position, altitude, packed colour and a deletion flag. Version 2 adds a GUID Id and info text,
 * and version 3 adds display, motion, start-position and cordon data, with cordons kept as JSON in
 * OptionalExtras. Copying runs through the virtual CopyValuesFrom chain, where each level calls
 * its base first and then copies its own fields when the source is of its type. Members marked
 * XmlIgnore are computed or runtime-only, so XML carries only the stored fields. PoiImageData
 * groups the display fields, and PoiCollection maps numeric ids to them with a fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Garvelin.Components.Common;
using Garvelin.Core;
using PRITEDEX.Freedom.DataAccess.Mappers;
using Newtonsoft.Json;
using DebugLogger = Garvelin.Common.Logging;

namespace Garvelin.RoutePlan
{
	/// <summary>
	/// Sorting uses the title; equality and hashing mostly rest on Id.
	/// </summary>
	public class PointOfInterest : IComparable
	{
		public string Title { get; set; }
		public PointOfInterestType Type { get; set; }
		public double Latitude
		{
			get => _latitude;
			// Every assignment raises OnLocationChanged, even when the value is unchanged.
			set
			{
				_latitude = value;
				OnLocationChanged?.Invoke();
			}
		}
		public double Longitude
		{
			get => _longitude;
			set
			{
				_longitude = value;
				OnLocationChanged?.Invoke();
			}
		}
		public Distance Altitude { get; set; }
		public string Description { get; set; }
		public string Id { get; set; }
		public uint ColourData { get; set; }
		public DateTime ModifiedDate { get; set; }
		/// <summary>
		/// Stores Deleted as the lowercase text "true" or "false" under the element name Deleted;
		/// Boolean.Parse throws on any other text.
		/// </summary>
		[XmlElement("Deleted")]
		public string _Deleted
		{
			get => Deleted.ToString().ToLower();
			set => Deleted = Boolean.Parse(value);
		}

		[XmlIgnore]
		public Location Location => new Location(Latitude, Longitude, Altitude.GetValue(DistanceUnit.Metres));

		[XmlIgnore]
		public Action OnLocationChanged { get; set; }

		[XmlIgnore]
		public int Number
		{
			get
			{
				int number;
				return string.IsNullOrEmpty(Title) || !Int32.TryParse(Title, out number) ? -1 : number;
			}
			set => Title = value.ToString();
		}
		[XmlIgnore]
		public Boolean Deleted { get; set; }

		[XmlIgnore]
		public bool HideType { get; set; }

		[XmlIgnore]
		public byte Red { get => (byte)(ColourData >> 24); set => ColourData = (ColourData & 0x00FFFFFF) | (uint)(value << 24); }
		[XmlIgnore]
		public byte Green { get => (byte)(ColourData >> 16); set => ColourData = (ColourData & 0xFF00FFFF) | (uint)(value << 16); }
		[XmlIgnore]
		public byte Blue { get => (byte)(ColourData >> 8); set => ColourData = (ColourData & 0xFFFF00FF) | (uint)(value << 8); }
		[XmlIgnore]
		public byte Alpha { get => (byte)(ColourData); set => ColourData = (ColourData & 0xFFFFFF00) | value; }
		[XmlIgnore]
		public float RedF { get => Red / 255.0f; set => Red = (byte)(255.0f * value); }
		[XmlIgnore]
		public float GreenF { get => Green / 255.0f; set => Green = (byte)(255.0f * value); }
		[XmlIgnore]
		public float BlueF { get => Blue / 255.0f; set => Blue = (byte)(255.0f * value); }
		[XmlIgnore]
		public float AlphaF { get => Alpha / 255.0f; set => Alpha = (byte)(255.0f * value); }

		private double _latitude;
		private double _longitude;

		public PointOfInterest()
		{
			// Only the timestamp is set, so Id stays null and Type keeps its default enum value.
			ModifiedDate = DateTime.UtcNow;
		}

		public PointOfInterest(Location location)
		{
			Latitude = location.Latitude;
			Longitude = location.Longitude;
			ModifiedDate = DateTime.UtcNow;


			// The default type depends on the configured product.
			var product = SettingsManager.Product;
			if (product == Product.Opsboard || product == Product.OpsboardPro)
			{
				Type = PointOfInterestType.Dop;
			}
			else
			{
				Type = PointOfInterestType.Airfield;
			}
		}

		public PointOfInterest(PointOfInterest other)
		{
			CopyValuesFrom(other);
		}

		/// <summary>
		/// HideType and OnLocationChanged are not copied. Latitude and Longitude go through their
		/// setters, so the target's event fires twice. A source with an empty Id leaves the
		/// target's Id unchanged.
		/// </summary>
		public virtual void CopyValuesFrom(PointOfInterest other)
		{
			Altitude = other.Altitude;
			ColourData = other.ColourData;
			Deleted = other.Deleted;
			Description = other.Description;
			Latitude = other.Latitude;
			Longitude = other.Longitude;
			ModifiedDate = other.ModifiedDate;
			Title = other.Title;
			Type = other.Type;
			if (!string.IsNullOrEmpty(other.Id))
				Id = other.Id;
		}

		public Airfield ToAirfield()
		{
			// Only the title, position and altitude in metres carry over; the other airfield
			// fields get zeros, empty strings and fixed values.
			return new Airfield(0, Title, Latitude, Longitude, Altitude.Metres, "", 0, WaypointType.Unknown, "", 0, "", 'P');
		}

		public string GenerateSharingFilename()
		{
			// The doubles are turned into text with the current culture's formatting.
			return Latitude + "," + Longitude + ".poi";
		}

		public override string ToString()
		{
            return Title;
		}

		/// <summary>
		/// Under the matching product setting, Ids decide when both are non-empty. Otherwise the
		/// instances must match on type and on the string forms of latitude, longitude and
		/// altitude.
		/// </summary>
		public override bool Equals(object obj)
		{
            //Pixhawk
			 if (SettingsManager.Product == Product.Pixhawk)			 
			{
                var poi = obj as PointOfInterest;
                if (poi == null)
                    return false;
                if(!string.IsNullOrEmpty(Id) && !string.IsNullOrEmpty(poi.Id))
                {
                    return Id == poi.Id;
                }
                else
                {
                    var sameLatitude = Latitude.ToString() == poi.Latitude.ToString();
                    var sameLongitude = Longitude.ToString() == poi.Longitude.ToString();
                    var sameType = Type == poi.Type;
                    var sameAltitude = Altitude.ToString() == poi.Altitude.ToString();
                    return sameLatitude && sameLongitude && sameType && sameAltitude;
                }
			}
            //Backward Compatibility becuase Old and new PointOfInterest different data structure.
            else
            {
                // The exact-type check means a derived instance is never equal to a base instance
                // along this path.
                return EqualsDerived(obj) && obj.GetType() == typeof(PointOfInterest);
            }             
		}

		protected virtual bool EqualsDerived(object obj)
		{
			// Two null Ids count as equal here.
			return obj is not null && obj is PointOfInterest poi && poi.Id == Id;
		}

		public override int GetHashCode()
		{
			// Without an Id, the object's default reference hash is used.
			if (Id != null)
				return Id.GetHashCode();
			else
				return base.GetHashCode();
		}

		public static bool operator ==(PointOfInterest p1, PointOfInterest p2)
		{
			// Two nulls are equal; one null against a non-null value is not.
			if (ReferenceEquals(p1, p2))
				return true;
			if (p1 is not null && p2 is not null && (p1.Equals(p2)))
				return true;
			return false;
		}

		public static bool operator !=(PointOfInterest p1, PointOfInterest p2)
		{
			return !(p1 == p2);
		}

		/// <summary>
		/// Titles are compared with culture-sensitive string.Compare, and a non-point argument
		/// yields int.MinValue.
		/// </summary>
		public int CompareTo(object obj)
		{
			var poi = obj as PointOfInterest;
			if (poi != null)
				return string.Compare(ToString(), poi.ToString());
			return int.MinValue;
		}

	}

	public class PointOfInterest2 : PointOfInterest
	{
		[XmlAttribute("Version")]
		public int Version { get; set; }
		public string InfoText { get; set; }

		/// <summary>
		/// Each new version-2 point gets a fresh GUID as its Id.
		/// </summary>
		public PointOfInterest2()
		{
			Version = 2;
			Id = Guid.NewGuid().ToString();
		}

		public PointOfInterest2(Location location) : base(location)
		{
			Version = 2;
			Id = Guid.NewGuid().ToString();
		}

		/// <summary>
		/// This chains to the parameterless base constructor, so Version 2 and a new GUID are set
		/// first, then replaced by the copied values when the source has them.
		/// </summary>
		public PointOfInterest2(PointOfInterest2 other)
		{
			CopyValuesFrom(other);
		}

		public override void CopyValuesFrom(PointOfInterest other)
		{
			base.CopyValuesFrom(other);

			// A plain base-class source leaves Version and InfoText as they were.
			PointOfInterest2 otherV2 = other as PointOfInterest2;
			if (otherV2 != null)
			{
				Version = otherV2.Version;
				InfoText = otherV2.InfoText;
			}
		}

		public bool Equals(PointOfInterest2 other)
		{
			if (other is null)
				return false;

			// This overload ignores case, whereas Equals(object) compares Ids ordinally.
			return string.Compare(Id, other.Id, true) == 0;
		}

		public override bool Equals(object obj)
		{
			var poi = obj as PointOfInterest2;
			if (poi == null)
				return false;

			// When both Ids are non-empty, ordinal Id equality decides on its own.
			if (!string.IsNullOrEmpty(Id) && !string.IsNullOrEmpty(poi.Id))
			{
				return Id == poi.Id;
			}

			// With an empty Id, equality also requires the argument to be exactly
			// PointOfInterest2.
			return EqualsDerived(obj) && obj.GetType() == typeof(PointOfInterest2);
		}

		protected override bool EqualsDerived(object obj)
		{
			return obj is not null && obj is PointOfInterest2 poi && poi.Id == Id;
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}

		public static bool operator ==(PointOfInterest2 p1, PointOfInterest2 p2)
		{
			if (ReferenceEquals(p1, p2))
				return true;
			// `p2 is null == false` reads as "p2 is not null".
			if (p1 is not null && p2 is null == false && (p1.Equals(p2)))
				return true;
			return false;
		}

		public static bool operator !=(PointOfInterest2 p1, PointOfInterest2 p2)
		{
			return !(p1 == p2);
		}
	}

	public class PointOfInterest3 : PointOfInterest2
	{
		[XmlAttribute("OperationId")]
		public int OperationId { get; set; }
		public int TypeId { get; set; }
		public string ForegroundColour { get; set; }
		public string BackgroundColour { get; set; }

		public int ImageId { get; set; }
		public bool InvertImage { get; set; }


		public float Angle { get; set; }
		public bool IsMoving { get; set; }
		public float SpeedMs { get; set; }
		public float BearingDeg { get; set; }
		public DateTime StartTime { get; set; }
		public bool RotateIcon { get; set; }

		public double StartLatitude { get; set; }
		public double StartLongitude { get; set; }
		public Distance StartAltitude { get; set; }

		[XmlIgnore]
		public float CordonMaxRadius;
		/// <summary>
		/// Cleared by CopyValuesFrom and SetCordons. Assigning OptionalExtras directly does not
		/// clear it.
		/// </summary>
		private List<Cordon> _cordonsCache;

		public string OptionalExtras { get; set; }

		[XmlIgnore]
		public Location StartLocation { get => new Location(StartLatitude, StartLongitude, StartAltitude.GetValue(DistanceUnit.Metres)); }
		[XmlIgnore]
		public Speed Speed { get => new Speed(SpeedMs, SpeedUnit.MetersPerSecond); set => SpeedMs = value.MetresPerSecond; }
		[XmlIgnore]
		public Bearing Bearing { get => new Bearing(BearingDeg); set => BearingDeg = value.Degrees; }

		/// <summary>
		/// base() already provides a new GUID. OperationId comes from the current group in
		/// settings.
		/// </summary>
		public PointOfInterest3() : base()
		{
			Version = 3;
			TypeId = 0;
			ImageId = 1;
			Type = PointOfInterestType.Airfield;
			OperationId = SettingsManager.ThunderCloudGroupId;
		}

		/// <summary>
		/// This runs the PointOfInterest2 parameterless constructor, not this class's, so the
		/// defaults from this() are not applied before copying.
		/// </summary>
		public PointOfInterest3(PointOfInterest3 other)
		{
			CopyValuesFrom(other);
		}

		public override void CopyValuesFrom(PointOfInterest other)
		{
			base.CopyValuesFrom(other);

			PointOfInterest3 otherV2 = other as PointOfInterest3;
			if (otherV2 != null)
			{
				TypeId = otherV2.TypeId;
				ForegroundColour = otherV2.ForegroundColour;
				BackgroundColour = otherV2.BackgroundColour;

				ImageId = otherV2.ImageId;
				InvertImage = otherV2.InvertImage;


				Angle = otherV2.Angle;
				IsMoving = otherV2.IsMoving;
				SpeedMs = otherV2.SpeedMs;
				BearingDeg = otherV2.BearingDeg;
				StartTime = otherV2.StartTime;
				RotateIcon = otherV2.RotateIcon;

				StartLatitude = otherV2.StartLatitude;
				StartLongitude = otherV2.StartLongitude;
				StartAltitude = otherV2.StartAltitude;

				OperationId = otherV2.OperationId;

				InfoText = otherV2.InfoText;

				OptionalExtras = otherV2.OptionalExtras;

				_cordonsCache = null;
			}
		}

		/// <summary>
		/// this() supplies the defaults first. The altitude comes from the terrain's highest value
		/// around the point, not from location.
		/// </summary>
		public PointOfInterest3(Location location) : this()
		{
			Latitude = location.Latitude;
			Longitude = location.Longitude;
			Altitude = TerrainMapper.Instance.GetHighestValueAroundPoint(location);
		}

		/// <summary>
		/// The fresh Id and current group are captured before copying, because CopyValuesFrom would
		/// overwrite them with the source's values. ModifiedDate is then reset because the copy
		/// brought over the source's timestamp.
		/// </summary>
		public PointOfInterest3 CloneWithCurrentGroup()
		{
			PointOfInterest3 cloned = new PointOfInterest3();
			var id = cloned.Id;
			var groupId = cloned.OperationId;
			cloned.CopyValuesFrom(this);
			cloned.Id = id;
			cloned.OperationId = groupId;
			cloned.ModifiedDate = DateTime.UtcNow;
			return cloned;
		}

		public override int GetHashCode()
		{
			// The hash is built from the Id, which is what decides equality.
			return Id?.GetHashCode() ?? 0;
		}

		[XmlIgnore]
		public PoiImageData PoiImageData
		{
			// Each read returns a new snapshot, so changes to it take effect only after it is
			// assigned back.
			get => new PoiImageData(TypeId, ImageId, InvertImage, InfoText, ForegroundColour, BackgroundColour);
			set
			{
				TypeId = value.TypeId;
				ImageId = value.ImageId;
				InfoText = value.InfoText;
				ForegroundColour = value.ForegroundColour;
				BackgroundColour = value.BackgroundColour;
				InvertImage = value.InvertImage;
			}
		}
		
		/// <summary>
		/// Text is parsed only if it starts with "[{". Anything else, such as "[]" or "null", and
		/// any parse error that gets logged, all yield an empty list. The same list instance is
		/// cached and returned until the cache is cleared.
		/// </summary>
		public List<Cordon> GetCordons()
		{
			if (_cordonsCache == null )
			{
				List<Cordon> cordons = null;
				if (!string.IsNullOrEmpty(OptionalExtras))
				{
					if (OptionalExtras.StartsWith("[{"))
					{
						try
						{
							cordons = JsonConvert.DeserializeObject<List<Cordon>>(OptionalExtras);
							float max = 0;
							foreach (var c in cordons)
								if (c.Radius > max)
									max = c.Radius;
							CordonMaxRadius = max;

						}
						catch (Exception exc)
						{
							DebugLogger.Instance.LogError("GetCordons " + exc.Message);
						}
					}
				}
				if(cordons == null)
                {
					cordons = new List<Cordon>();
                }
				_cordonsCache = cordons;
			}
			return _cordonsCache;
		}

		public void SetCordons(List<Cordon> cordons)
		{
			// A null list serializes to "null", which GetCordons later reads as no cordons. JSON
			// longer than 1024 characters is logged and rejected, leaving OptionalExtras and the
			// cache unchanged.
			var json = JsonConvert.SerializeObject(cordons);
			if (json.Length > 1024)
			{
				DebugLogger.Instance.LogError(string.Format("{0} cordons json is too large for OptionalExtras field: {1}", "SetCordons", json.Length));
				return;
			}
			OptionalExtras = json;
			_cordonsCache = null;
		}
	}

	public class PoiImageData
	{
		public int TypeId { get; set; }

		public string ForegroundColour { get; set; }
		public string BackgroundColour { get; set; }

		public int ImageId { get; set; }
		public bool InvertImage { get; set; }

		public string InfoText { get; set; }

		public PoiImageData()
		{
		}

		public PoiImageData(int typeId, int imageId, bool invertImage, string text, string fg, string bg)
		{
			TypeId = typeId;
			ImageId = imageId;
			InvertImage = invertImage;
			InfoText = text;
			ForegroundColour = fg;
			BackgroundColour = bg;
		}

		public override int GetHashCode()
		{
			// The anonymous type combines all six display fields into one hash.
			return new
			{
				TypeId,
				ForegroundColour,
				BackgroundColour,
				ImageId,
				InvertImage,
				InfoText
			}.GetHashCode();
		}
	}

	[Serializable]
	public class PoiDefinition
	{
		public int Id { get; set; }
		public PoiImageData PoiImageData { get; set; }
	}

	[Serializable]
	public class PoiCollection
	{
		public List<PoiDefinition> Definitions { get; set; }

		public PoiCollection()
		{
			Definitions = new List<PoiDefinition>();
		}

		public void Add(int id, PoiImageData data)
		{
			Definitions.Add(new PoiDefinition() { Id = id, PoiImageData = data });
		}

		/// <summary>
		/// The first definition with a matching Id is returned, so an earlier duplicate takes
		/// precedence. With no match, the result is type 0 and image 0 with white foreground and
		/// background.
		/// </summary>
		public PoiImageData GetImageData(int index)
		{
			var ret = new PoiImageData(0, 0, false, "", "#FFFFFF", "#FFFFFF");
			var def = Definitions.Where(p => p.Id == index).FirstOrDefault();
			if (def != null)
			{
				ret = def.PoiImageData;
			}
			return ret;
		}
	}
}
