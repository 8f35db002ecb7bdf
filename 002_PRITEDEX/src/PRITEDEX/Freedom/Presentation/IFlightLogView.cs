using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.Presentation
{
    /// <summary>
    /// Screen that lists flight logs; UpdateData swaps in the full collection.
    /// </summary>
    public interface IFlightLogView
    {
        #region Methods
        /// <summary>
        /// Updates the view with the specified flight logs.
        /// </summary>
        /// <param name="data">A collection of flight logs</param>
        void UpdateData(FlightLogCollection data);
        #endregion
    }
}
