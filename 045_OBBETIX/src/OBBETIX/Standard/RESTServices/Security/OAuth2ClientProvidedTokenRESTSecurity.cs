/*
 * Bearer-token security whose token comes from a function the caller supplies. The token is cached
 * and fetched only while it is empty, and the reauth flag from a forced re-validation is passed
 * through to that function.
 */
using System;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using OBBETIX.Standard.RESTServices.Interfaces;
using OBBETIX.Standard.RESTServices.Logging;

namespace OBBETIX.Standard.RESTServices.Security
{
    public class OAuth2ClientProvidedTokenRESTSecurity : IRESTSecurity
    {
        Func<bool, Task<string>> _validate;

        /// <summary>
        /// The function is called only while no token is cached, so GetHeader triggers at most one
        /// call to it.
        /// </summary>
        private async Task<string> GetToken()
        {
            if (string.IsNullOrEmpty(_token))
            {
                await Validate();
            }
            return _token;
        }

        string _token = string.Empty;

        public OAuth2ClientProvidedTokenRESTSecurity(Func<bool, Task<string>> validate)
        {
            _validate = validate;
        }

        public async Task<AuthenticationHeaderValue> GetHeader()
        {
            return (string.IsNullOrEmpty(await GetToken())) ? null : new AuthenticationHeaderValue("Bearer", await GetToken());
        }

        public async Task<string> Validate(string endPoint = null, bool reauth = false)
        {
            // A null from the function is stored as an empty string; endPoint is not used here.
            _token = await _validate(reauth) ?? string.Empty;
            return _token;
        }

        public void SetCredentials(string c1, string c2)
        {
            LogService.LogError("OAuth2ClientProvidedTokenRESTSecurity: SetCredentials, Calling set SetCredentials on client validation class");
        }
    }
}
