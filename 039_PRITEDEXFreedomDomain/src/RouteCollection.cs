using System.Collections.Generic;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// RouteCollection
    /// </summary>
    public class RouteCollection : List<Route>
    {

        /// <summary>
        /// Constructor.
        /// </summary>
        public RouteCollection()
            : base()
        { }
    }
}
