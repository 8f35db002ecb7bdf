/*
 * Creates ITalnotixWebClient instances, each IDisposable, so callers dispose them.
 */
namespace OBBETIX.Standard.RESTServices
{
    public interface ITalnotixWebClientFactory
    {
        ITalnotixWebClient CreateClient();
    }
}
