/*
 * Contract for a map projection that is also a listable item: it exposes its projection
 * parameters, datum and map group, and converts coordinates between geodetic and projected forms.
 */
namespace Garvelin.Components.Common
{
	public interface IMapProjection : IListableItem
	{
		Location GeodeticToProjection(double x, double y);
		PrecisionPoint ProjectionToGeodetic(double lon, double lat);

		/// <summary>
		/// Redeclares the Id inherited from IListableItem with the same signature, so one public
		/// int Id property on an implementing class satisfies both.
		/// </summary>
		int Id { get; }
		string Code { get; }
		double OriginalLatitude { get; }
		double OriginalLongitude { get; }
		double ParallelOne { get; }
		double ParallelTwo { get; }
		double FalseEasting { get; }
		double FalseNorthing { get; }
		double ScaleFactor { get; }
		string Datum { get; }
        string Type { get; }
        string ImageSource { get; }
        string DefaultMapSeriesCode { get; }

        string MapGroupCode { get; }

        int MapGroupId { get; }
		bool IsUpdated { get; set; }

		bool IsUserVisible { get; }
		PrecisionPoint FromSphericalMercator(double x, double y);
	}
}
