/*
 * A list of map groups with a selected entry and lookups that find a group matching a zoom level
 * or another list.
 */
using System.Collections.Generic;

namespace PRITEDEX.Freedom.Domain
{

    public interface IMapGroupList : IList<IMapGroup>
    {
        int SelectedIndex { get; set; }
        IMapGroup SelectedItem { get; }
        IMapGroup FindMatchTo(IMapGroupList fromZooms);
        IMapGroup FindMatchTo(int zoomLevel);
    }
}
