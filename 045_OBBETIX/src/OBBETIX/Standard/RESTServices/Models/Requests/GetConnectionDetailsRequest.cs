/*
 * Request model that holds a single MicroServiceType string.
 */
namespace OBBETIX.Standard.RESTServices.Models.Requests
{
    public class GetConnectionDetailsRequest
    {
        #region Properties

        public string MicroServiceType { get; set; }

        #endregion Properties
    }
}
