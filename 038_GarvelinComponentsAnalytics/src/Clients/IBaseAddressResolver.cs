/*
 * Turns a service name into a base address string asynchronously.
 */
using System.Threading.Tasks;

namespace Garvelin.Components.Analytics.Clients
{
    public interface IBaseAddressResolver
    {
        Task<string> Resolve(string serviceName);
    }
}
