/*
 * Same shape as GetAllConnectionDetailsResponse: a ServiceAddress list and an ABXRESTError, both
 * null until assigned.
 */
using System.Collections.Generic;

namespace OBBETIX.Standard.RESTServices.Models.Responses
{
    public class GetConnectionDetailsResponse
    {
        #region Properties

        public List<ServiceAddress> ServerDetails { get; set; }
        public ABXRESTError Error { get; set; }

        #endregion Properties
    }
}
