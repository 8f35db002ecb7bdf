/*
 * Builds an HTTP Basic Authorization header from a stored user name and password. Validate does
 * nothing, so RESTServiceBase's 401 retry resends the same credentials.
 */
using System;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using OBBETIX.Standard.RESTServices.Interfaces;

namespace OBBETIX.Standard.RESTServices.Security
{
    public class BasicRESTSecurity : IRESTSecurity
    {
        string _userName;
        string _password;

        public BasicRESTSecurity(string user, string password)
        {
            _userName = user;
            _password = password;
        }

        public async Task<AuthenticationHeaderValue> GetHeader()
        {
            // Rebuilt on each call, so SetCredentials takes effect on the next request. Example:
            // user u and password p give u:p, encoded as dTpw.
            var value = string.Format("{0}:{1}", _userName, _password);
            var authHeaderValue = Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
            return await Task.Run(() => new AuthenticationHeaderValue("BASIC", authHeaderValue));
        }

        public void SetCredentials(string user, string password)
        {
            _userName = user;
            _password = password;
        }

        public async Task<string> Validate(string endPoint = null, bool reauth = false)
        {
            return await Task.Run(() => string.Empty);
        }
    }
}
