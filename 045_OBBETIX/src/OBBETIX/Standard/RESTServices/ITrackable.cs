/*
 * Exposes a location as latitude and longitude floats, a HasLocation check and an
 * OnLocationChanged callback.
 */
using System;

namespace OBBETIX.Standard.RESTServices
{
    public interface ITrackable
    {
        Action OnLocationChanged { get; set; }

        #region Methods

        float GetLatitude();

        float GetLongitude();

        bool HasLocation();

        #endregion Methods
    }
}
