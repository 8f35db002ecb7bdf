/*
 * Read-side view of one archived airfield. It takes the definition out of the VectorWrapper and
 * caches the id, name, ICAO code and both altitudes with their units. It converts these into
 * Waypoint or Airfield domain objects, taking position from the VectorEntity base's
 * CenterLocation. The stored altitude is read as metres and the pattern altitude as feet.
 */
using System;
using System.Collections.Generic;
using PRITEDEX.Freedom.Domain;
using Garvelin.Components.Common;
using Garvelin.Vector.Domain;
using Frequency = Garvelin.Components.Common.Frequency;

namespace PRITEDEX.Freedom.DataAccess.Airfields
{
	public class AirfieldWrapper : VectorEntity<AirfieldDefinition>
	{
		public readonly int AirfieldId;

		private readonly AirfieldDefinition _airfieldDefinition;

		public AirfieldDefinition AirfieldDefinition => _airfieldDefinition;

		public string Name { get; set; }

		public string Icao { get; set; }

		public Distance Altitude { get; private set; }

		public Distance PatternAltitude { get; private set; }

		public IList<Frequency> Frequencies
		{
			get
			{
				// Builds a new list on each read from the first Count stored slots, so changes to
				// the list never reach the definition.
				List<Frequency> frequencies = new List<Frequency>(_airfieldDefinition.Frequencies.Count);
				for (int i = 0; i < _airfieldDefinition.Frequencies.Count; i++)
				{
					frequencies.Add(_airfieldDefinition.Frequencies.Get(i));
				}
				return frequencies;
			}
		}

		public AirfieldWrapper([NotNull] VectorWrapper<AirfieldDefinition> vectorWrapper)
			: base(vectorWrapper)
		{
            _airfieldDefinition = vectorWrapper.WrappedEntity;
			AirfieldId = _airfieldDefinition.Id;
			// Name and Icao have public setters. ToWaypoint uses their current values, while
			// ToAirfield takes the name from the definition.
			Name = _airfieldDefinition.Name.ToUpperInvariant();
			Icao = _airfieldDefinition.IcaoCode;
			Altitude = new Distance(_airfieldDefinition.Altitude, DistanceUnit.Metres);
			PatternAltitude = new Distance(_airfieldDefinition.PatternAltitude, DistanceUnit.Feet);
		}

		[NotNull]
		public override Waypoint ToWaypoint()
		{
			Waypoint waypoint = base.ToWaypoint();
			waypoint.Id = AirfieldId;
			waypoint.Type = WaypointType.Airfield;
			waypoint.Name = Name;
			waypoint.Identification = Icao;
			return waypoint;
		}

		public Airfield ToAirfield()
		{
			// Latitude, longitude and altitude come from the base CenterLocation. AltitudeDistance
			// is then set separately from the stored altitude in metres.
			Airfield airfield = new Airfield(AirfieldId, _airfieldDefinition.GetDescription(), base.CenterLocation.Latitude, base.CenterLocation.Longitude, base.CenterLocation.AltitudeMetres, null, 0, WaypointType.Airfield, Icao, 0f, "", '\0');
			airfield.AltitudeDistance = Altitude;
			airfield.TrafficPatternHeight = PatternAltitude;
			airfield.Frequencies = new FrequencyCollection();
			foreach (Frequency frequency in Frequencies)
			{
				airfield.Frequencies.Add(frequency);
			}
			return airfield;
		}

		public override string ToString()
		{
			return $"[AirfieldWrapper: AirfieldDefinition={AirfieldDefinition}, Name={Name}, Icao={Icao}, Altitude={Altitude}, PatternAltitude={PatternAltitude}, Frequencies={Frequencies}]";
		}
	}
}
