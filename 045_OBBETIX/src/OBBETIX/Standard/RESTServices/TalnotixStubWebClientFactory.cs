/*
 * Produces web clients that ignore headers and disposal and answer every upload with an already
 * completed empty string.
 */
using System.Net;
using System.Threading.Tasks;

namespace OBBETIX.Standard.RESTServices
{
  public class TalnotixStubWebClientFactory : ITalnotixWebClientFactory
  {
    public TalnotixStubWebClientFactory()
    {
    }

    public ITalnotixWebClient CreateClient()
    {
      return new StubWebClient();
    }

    private class StubWebClient : ITalnotixWebClient
    {
      public void AddHeader(HttpRequestHeader key, string value)
      {
      }

      public void Dispose()
      {
      }

      /// <summary>
      /// Neither the address nor the data is used; the result is always a finished Task holding
      /// string.Empty.
      /// </summary>
      public Task<string> UploadStringTaskAsync(string address, string data)
      {
        return Task.FromResult(string.Empty);
      }
    }
  }
}
