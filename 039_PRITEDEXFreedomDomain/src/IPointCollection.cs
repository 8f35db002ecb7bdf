/*
 * A list of PrecisionPoint that appends another collection through AddRange.
 */
using Garvelin.Components.Common;
using System.Collections.Generic;

namespace PRITEDEX.Freedom.Domain
{

    public interface IPointCollection : IList<PrecisionPoint>
    {
        void     AddRange    (IPointCollection collection);
    }
}
