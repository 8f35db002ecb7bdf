using System.Text;
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.Presentation
{
    /// <summary>
    /// The caller supplies the StringBuilder, and PreparePrintData adds to it; nothing here makes
    /// it start empty.
    /// </summary>
    public interface IFlightLogPrintView
    {
        #region Methods
        /// <summary>
        /// Specifies the flight data for the Flight Logs on the view
        /// </summary>
        /// <param name="data">A collection of flight logs</param>
        void SetFlightData(FlightLogCollection data);

        /// <summary>
        /// Prepares the print data
        /// </summary>
        /// <param name="sb">The StringBuilder to append to for the Print Data</param>
        void PreparePrintData(StringBuilder sb);

        /// <summary>
        /// Shows the Print Preview.
        /// </summary>
        void ShowPrintPreview();
        #endregion
    }
}
