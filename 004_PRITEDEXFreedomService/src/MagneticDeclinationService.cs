using System;
using Garvelin.Common;
using PRITEDEX.Freedom.Connection;
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.Service
{
    /// <summary>
    /// Magnetic declination at a place: the published magnetic variation of the nearest airfield in
    /// the airspace data store (nearest by degrees, as the airfield searches measure it). East is
    /// positive, so magnetic = true - declination.
    /// </summary>
    public static class MagneticDeclinationService
    {
        private const string NEAREST_VARIATION =
            "SELECT ARF_MAGNETIC_VAR FROM AIRFIELD WHERE ARF_MAGNETIC_VAR IS NOT NULL " +
            "ORDER BY (ARF_LATITUDE - @lat) * (ARF_LATITUDE - @lat) + (ARF_LONGITUDE - @lon) * (ARF_LONGITUDE - @lon) " +
            "LIMIT 1";

        /// <summary>
        /// Declination in degrees east; 0 when the store holds no airfield or cannot be read.
        /// </summary>
        public static float GetDegrees(double latitude, double longitude)
        {
            try
            {
                using (var command = DatabaseConnector.CreateCommand(DataType.Airspace_Data, NEAREST_VARIATION, false))
                {
                    command.AddParameter("@lat", latitude);
                    command.AddParameter("@lon", longitude);
                    var value = command.ExecuteScalar();
                    // The store keeps variation with minus for East (see Airfield.MagneticVariation).
                    return value == null || value is DBNull ? 0f : -Convert.ToSingle(value);
                }
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("MagneticDeclinationService.GetDegrees", ex);
                return 0f;
            }
        }
    }
}
