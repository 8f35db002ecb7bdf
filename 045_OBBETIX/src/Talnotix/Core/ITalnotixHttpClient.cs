/*
 * HTTP contract whose SendAsync matches the HttpClient.SendAsync signature. It adds hooks to apply
 * a TalnotixAuthHolder to a request and to set a no-cache header.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Talnotix.Core
{
	public interface ITalnotixHttpClient
	{
		Task<HttpResponseMessage> SendAsync( HttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken cancellationToken );

		void ProcessAuth( HttpRequestMessage request, TalnotixAuthHolder auth );

		void SetCacheHeader( bool noCache );
	}
}
