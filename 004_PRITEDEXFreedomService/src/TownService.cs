/*
 * Returns the town near a location by asking a TownMapper, created fresh on each call, through its
 * GetTownsNear method.
 */
using PRITEDEX.Freedom.DataAccess;
using PRITEDEX.Freedom.DataAccess.Mappers;
using PRITEDEX.Freedom.Domain;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Service
{
    public static class TownService
    {

        public static Town GetClosestTownTo(Location location)
        {
            TownMapper mapper = new TownMapper();
            return mapper.GetTownsNear(location);
        }
    }
}
