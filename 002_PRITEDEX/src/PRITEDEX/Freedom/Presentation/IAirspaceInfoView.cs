/*
 * Takes a write-only coordinate string and AirspaceInfo objects pushed to it.
 */
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.Presentation
{
    public interface IAirspaceInfoView
    {
        string Coordinates { set; }

        void NewAirspaceInfo(AirspaceInfo info);
    }
}
