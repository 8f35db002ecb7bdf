using System;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// Interface for trackable location
    /// </summary>
    public interface ITrackable
    {
        /// <summary>
        /// This action need to be fired when location changed, OR assigned from Activity 
        /// which register to listen the location changed.
        /// </summary>
        Action OnLocationChanged { get; set; }

        /// <summary>
        /// Get the trackable latitude.
        /// </summary>
        /// <returns>The latitude</returns>
        float GetLatitude();

        /// <summary>
        /// Get the trackable longitude
        /// </summary>
        /// <returns>The longitude</returns>
        float GetLongitude();

        /// <summary>
        /// Is the trackable object has location now.
        /// </summary>
        /// <returns>The judgement</returns>
        bool HasLocation();
    }
}
