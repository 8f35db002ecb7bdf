using System.Collections.Generic;

namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// RouteInformationCollection
    /// </summary>
    public class RouteInformationCollection : List<RouteInformation>
    {

        /// <summary>
        /// Constructor.
        /// </summary>
        public RouteInformationCollection()
            : base()
        { }
    }
}
