/*
 * Response model pairing a ServiceAddress list with an ABXRESTError; both stay null until
 * assigned.
 */
using System.Collections.Generic;

namespace OBBETIX.Standard.RESTServices.Models.Responses
{
    public class GetAllConnectionDetailsResponse
    {
        #region Properties

        public List<ServiceAddress> ServerDetails { get; set; }
        public ABXRESTError Error { get; set; }

        #endregion Properties
    }
}
