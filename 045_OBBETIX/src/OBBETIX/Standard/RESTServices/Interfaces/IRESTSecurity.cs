/*
 * Supplies HTTP authentication: SetCredentials takes two credential strings, GetHeader returns an
 * AuthenticationHeaderValue asynchronously, and Validate takes an optional endpoint and a reauth
 * flag.
 */
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace OBBETIX.Standard.RESTServices.Interfaces
{
    public interface IRESTSecurity
    {
        #region Methods

        Task<AuthenticationHeaderValue> GetHeader();

        void SetCredentials(string c1, string c2);

        #endregion Methods

        Task<string> Validate(string endPoint = null, bool reauth = false);
    }
}
