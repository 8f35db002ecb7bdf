/*
 * Sends a waypoint name search to the airfield, postcode or navaid source chosen by waypoint type,
 * with the page size taken from SystemSettings.Current.
 */
using PRITEDEX.Freedom.DataAccess.Mappers;
using PRITEDEX.Freedom.Settings;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Service
{
    public class WaypointSearchService
    {
         readonly PostcodeMapper _postcodeMapper;

         public WaypointSearchService()
         {
             _postcodeMapper = new PostcodeMapper();
         }

        public WaypointCollection Search(string name, WaypointType type)
        {
            // Single quotes are doubled for every type except Coordinate, e.g. St Mary's becomes
            // St Mary''s; name must be non-null here or Replace throws.
            if(type != WaypointType.Coordinate)
            {
                name = name.Replace("'", "''");
            }

            WaypointCollection collection = null;
            // An empty name returns null, and so does User; Towns, Coordinate and any other
            // unlisted type return an empty collection.
            if(!string.IsNullOrEmpty(name))
            {
                SystemSettings settings = SystemSettings.Current;
                switch (type)
                {
                    case WaypointType.User:
                        break;
                    case WaypointType.Towns :
                        collection = new WaypointCollection();
                        break;
                    case WaypointType.Airfield:
                        collection = AirfieldService.Instance.Search(name, settings.PageLength);
                        break;
                    case WaypointType.Postcode:
                        collection = _postcodeMapper.Search(name, settings.PageLength);
                        break;
                    case WaypointType.NavigationAid:
                        collection = new NavaidService().Search(name, settings.PageLength);
                        break;
                    default:
                        collection = new WaypointCollection();
                        break;
                }
            }
            return collection;
        }
    }
}
