/*
 * Request model that holds a single ServerURL string.
 */
namespace OBBETIX.Standard.RESTServices.Models.Requests
{
    public class GetAllConnectionDetailsRequest
    {
        #region Properties

        public string ServerURL { get; set; }

        #endregion Properties
    }
}
