/*
 * An ordered, index-accessible list of Runway objects that adds no behaviour to Collection<T>.
 */
using System.Collections.ObjectModel;

namespace Garvelin.Components.Common
{
    public class RunwayCollection : Collection<Runway>
    {
    }
}
