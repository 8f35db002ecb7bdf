/*
 * Returns the address given at construction for every service name, ignoring the name, as an
 * already completed task.
 */
using System.Threading.Tasks;

namespace Garvelin.Components.Analytics.Clients
{
    public class StaticBaseAddressResolver : IBaseAddressResolver
    {
        private readonly string _baseAddress;

        public StaticBaseAddressResolver(string baseAddress)
        {
            _baseAddress = baseAddress;
        }

        public Task<string> Resolve(string serviceName)
        {
            return Task.FromResult(_baseAddress);
        }
    }
}
