/*
 * Lists device skin values; the last carries the ExcludeOption attribute.
 */
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Settings
{
    public enum DeviceSkin
    {
        Garvelin0,
        Garvelin90,
        [ExcludeOption]
        Aware0
    }
}
