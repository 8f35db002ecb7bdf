/*
 * Answers airfield queries against the vector archive through the VectorService base. It can find
 * the closest airfield, list nearby airfields sorted by distance, list airfields in a rectangle or
 * region, or load one airfield by id. Before the archive is read, EnsureVectorDataExists builds it
 * with AirfieldVectorDataImporter when the output file is missing. The nearest-airfield searches
 * fetch candidates only from a 1.5-by-1.5 square centred on the location. They then rank those
 * candidates by CalculationService distance, so anything outside that square is never returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Core;
using Garvelin.Vector;
using Garvelin.Vector.Domain;
using PRITEDEX.Freedom.Drawing;
using PRITEDEX.Freedom.Settings;

namespace PRITEDEX.Freedom.DataAccess.Airfields
{
	public partial class AirfieldReader : VectorService<AirfieldDefinition>
	{
		/// <summary>
		/// Pairs a raw vector wrapper with its distance from the query location. The constructor is
		/// internal, so instances are only made inside this assembly.
		/// </summary>
		public sealed class AirfieldWrapperToDistance
		{
			public VectorWrapper<AirfieldDefinition> VectorWrapper { get; private set; }

			public Distance Distance { get; private set; }

			internal AirfieldWrapperToDistance(VectorWrapper<AirfieldDefinition> vectorWrapper, Distance distance)
			{
				VectorWrapper = vectorWrapper;
				Distance = distance;
			}
		}

		/// <summary>
		/// Shared instance, created with a flag that is true only when the app scope is Air and
		/// with the filters loaded from AirfieldFilters.
		/// </summary>
		public static readonly AirfieldReader Default = new AirfieldReader(SettingsManager.AppScope == AppScope.Air, AirfieldFilters.Load());

		public AirfieldFilters Filters
		{
			get
			{
				// The as-cast yields null when the base holds filters of another type.
				return base.Filters as AirfieldFilters;
			}
			set
			{
				base.Filters = value;
			}
		}

		protected override string EntityTypeName => "EntityType.Airfield";

		protected override void EnsureVectorDataExists()
		{
			// Imports only when the archive file is absent, so an existing file is never rebuilt
			// here. The importer is disposed by the using block even if Import throws.
			if (!File.Exists(AirfieldVectorDataImporter.GetOutputPath(SystemSettings.Current.VectorDataDirectory)))
			{
				using (AirfieldVectorDataImporter airfieldVectorDataImporter = new AirfieldVectorDataImporter(SystemSettings.Current.VectorDataDirectory))
				{
					airfieldVectorDataImporter.Import();
				}
			}
		}

		[CanBeNull]
		public AirfieldWrapper GetClosestAirfield([NotNull] Location location)
		{
			IList<VectorWrapper<AirfieldDefinition>> data = new List<VectorWrapper<AirfieldDefinition>>(32);
			// Longitude is X and latitude is Y, with 0.75 on each side. For example, a location at
			// longitude 10, latitude 50 queries 9.25–10.75 by 49.25–50.75.
			GetData(new RectangleF((float)location.Longitude - 0.75f, (float)location.Latitude - 0.75f, 1.5f, 1.5f), null, data);
			if (data.Count == 0)
			{
				return null;
			}
			AirfieldWrapper result = null;
			// Starting at Distance.MaxValue lets the first candidate always win. The strict
			// less-than keeps the earlier of two equal distances.
			Distance closestDistance = Distance.MaxValue;
			for (int i = 0; i < data.Count; i++)
			{
				AirfieldWrapper airfieldWrapper = new AirfieldWrapper(data[i]);
				Distance distance = CalculationService.DistanceBetween(location, airfieldWrapper.CenterLocation);
				if (distance < closestDistance)
				{
					closestDistance = distance;
					result = airfieldWrapper;
				}
			}
			return result;
		}

		[NotNull]
		public IList<AirfieldWrapperToDistance> GetClosestAirfields([NotNull] Location location)
		{
			IList<VectorWrapper<AirfieldDefinition>> data = new List<VectorWrapper<AirfieldDefinition>>(32);
			GetData(new RectangleF((float)location.Longitude - 0.75f, (float)location.Latitude - 0.75f, 1.5f, 1.5f), null, data);
			List<AirfieldWrapperToDistance> airfields = new List<AirfieldWrapperToDistance>(data.Count);
			if (data.Count == 0)
			{
				return airfields;
			}
			for (int i = 0; i < data.Count; i++)
			{
				AirfieldWrapper airfieldWrapper = new AirfieldWrapper(data[i]);
				Distance distance = CalculationService.DistanceBetween(location, airfieldWrapper.CenterLocation);
				airfields.Add(new AirfieldWrapperToDistance(data[i], distance));
			}
			// The difference in metres is scaled by 1000 and cast to int, so distances closer than
			// one millimetre compare equal, and List.Sort may leave equal entries in any order.
			airfields.Sort((AirfieldWrapperToDistance x, AirfieldWrapperToDistance y) => (int)((x.Distance.Metres - y.Distance.Metres) * 1000f));
			return airfields;
		}

		[NotNull]
		public IList<AirfieldWrapper> GetAirfieldsInRegion(Region region)
		{
			// Uses TopLeft.X and BottomRight.Y as the rectangle origin, with the region's width
			// and height as its size.
			return GetAirfieldsInRectangle(new RectangleF((float)region.TopLeft.X, (float)region.BottomRight.Y, (float)region.Width, (float)region.Height));
		}

		[NotNull]
		public IList<AirfieldWrapper> GetAirfieldsInRectangle(RectangleF rect)
		{
            IList<AirfieldWrapper> airfields = new List<AirfieldWrapper>();
			IList<VectorWrapper<AirfieldDefinition>> data = new List<VectorWrapper<AirfieldDefinition>>(32);
			GetData(rect, null, data);

			// A failure while wrapping an entry is logged and that entry is skipped, so the result
			// can hold fewer airfields than the query returned.
			for (int i = 0; i < data.Count; i++)
			{
                if (data[i] == null)
                {
                    Logging.Instance.LogError("GetAirfieldsInRectangle - vector wrapper is NULL!!!");
                }

                try
                {
                    if (data == null)
                    {
                        Logging.Instance.LogInformation("vectorAirfields is null!!");
                    }

                    if (i >= data.Count)
                    {
                        Logging.Instance.LogInformation("Index {0} greater than _vectorAirfield count {1}", i, data.Count);
                    }

                    if (data[i] == null)
                    {
                        Logging.Instance.LogInformation("_vectorAirfield[{0}] is null!!", i);
                    }

                    AirfieldWrapper airfieldWrapper = new AirfieldWrapper(data[i]);
                    airfields.Add(airfieldWrapper);
                }
                catch (Exception ex)
                {
                    Logging.Instance.LogError($"GetAirfieldsInRectangle - failed to create AirfieldWrapper", ex);
                }
            }

			return airfields;
		}

		public Airfield GetAirfield(uint id)
		{
            // Looks the shape up by id through the base and converts it to the domain Airfield via
            // the wrapper.
            AirfieldWrapper aw = new AirfieldWrapper(GetShape(id));
			return aw.ToAirfield();
		}
	}
}
