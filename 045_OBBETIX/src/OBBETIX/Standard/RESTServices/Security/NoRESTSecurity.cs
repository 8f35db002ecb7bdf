/*
 * Security that adds no Authorization header: GetHeader yields null, Validate yields an empty
 * string, and setting credentials only logs an error.
 */
using System;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using OBBETIX.Standard.RESTServices.Interfaces;
using OBBETIX.Standard.RESTServices.Logging;

namespace OBBETIX.Standard.RESTServices.Security
{
    public class NoRESTSecurity : IRESTSecurity
    {
        public async Task<AuthenticationHeaderValue> GetHeader()
        {
            return await Task.Run(() => null as AuthenticationHeaderValue);
        }

        public void SetCredentials(string user, string password)
        {
            LogService.LogError("NoRESTSecurity: SetCredentials, Calling set SetCedentials on no validation class");
        }

        public async Task<string> Validate(string endPoint = null, bool reauth = false)
        {
            return await Task.Run(() => string.Empty);
        }
    }
}
