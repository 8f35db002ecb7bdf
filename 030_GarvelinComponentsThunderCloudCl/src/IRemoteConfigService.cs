/*
 * Declares an asynchronous, cancellable fetch of a RemoteConfigDTO given a service base URL.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Garvelin.Components.ThunderCloud.Client {
	public interface IRemoteConfigService {
		Task<RemoteConfigDTO> GetConfig(string serviceBaseUrl, CancellationToken cancellationToken = default(CancellationToken));
	}
}
