/*
 * Returns an airfield's runways by id through a new RunwayMapper on each call; the Obsolete
 * attribute makes every caller compile with a warning.
 */
using PRITEDEX.Freedom.DataAccess.Mappers;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Service
{
    public static class RunwayService
    {
        [System.Obsolete("Uses old database mapper system. DO NOT USE")]
        public static RunwayCollection GetRunwaysForAirfieldId(int airfieldId)
        {
            RunwayMapper mapper = new RunwayMapper();
            return mapper.GetRunwaysForAirportID(airfieldId);
        }
    }
}
