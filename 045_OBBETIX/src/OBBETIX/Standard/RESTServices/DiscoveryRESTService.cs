/*
 * Asks a discovery endpoint for service addresses and turns its JSON reply into response models,
 * plus two general helpers for untyped sequences. GetConnectionDetails queries one service by name
 * and GetAllConnectionDetails fetches every service. Both send the HTTP call through
 * RESTServiceCall, inherited from RESTServiceBase. An error payload, an unreadable body or a
 * decode exception is reported in the response's Error field. Only a failure outside decoding
 * yields a null result, so callers must check for null before reading Error.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OBBETIX.Standard.RESTServices.Interfaces;
using OBBETIX.Standard.RESTServices.Logging;
using OBBETIX.Standard.RESTServices.Models;
using OBBETIX.Standard.RESTServices.Models.Enums;
using OBBETIX.Standard.RESTServices.Models.Requests;
using OBBETIX.Standard.RESTServices.Models.Responses;
using OBBETIX.Standard.RESTServices.Security;
using Newtonsoft.Json;

namespace OBBETIX.Standard.RESTServices
{
  public class DiscoveryRESTService : RESTServiceBase
  {
    public DiscoveryRESTService(string baseURI, IRESTSecurity security = null) : base(baseURI, security)
    {
    }

    public async Task<GetConnectionDetailsResponse> GetConnectionDetails(GetConnectionDetailsRequest request)
    {
      try
      {
        // The model starts out as Success, so any later branch only needs to overwrite Error when
        // something goes wrong.
        GetConnectionDetailsResponse returnModel = new GetConnectionDetailsResponse() { Error = new ABXRESTError() { Code = ABXRESTErrorCode.Success } };
        // The service name travels as a query string appended to the base URI; a name of "assets"
        // sends "?servicename=assets".
        string serverData = await RESTServiceCall("get", "?servicename=" + request.MicroServiceType);
        try
        {
          if (!string.IsNullOrEmpty(serverData))
          {
            // Only the test runs on the lowercased text, so a reply beginning {"Code": also counts
            // as an error object, while deserialization still reads the original text.
            if (serverData.ToLower().StartsWith("{\"code\""))
            {
              returnModel.Error = JsonConvert.DeserializeObject<ABXRESTError>(serverData);
            }
            else
            {
              returnModel.ServerDetails = JsonConvert.DeserializeObject<List<ServiceAddress>>(serverData);
            }
          }
          else
          {
            // An empty body counts as a decode failure here, unlike GetAllConnectionDetails, which
            // keeps Success with null ServerDetails.
            returnModel.Error.Code = ABXRESTErrorCode.DeserializeError;
            returnModel.Error.Message = "empty result";
          }
        }
        catch (JsonReaderException jrEx)
        {
          LogService.LogError("RESTServiceBase: RESTServiceCall(JsonReaderException):" + jrEx.ToString());
          returnModel.Error = new ABXRESTError() { Code = ABXRESTErrorCode.DeserializeError, Message = jrEx.Message };
        }
        catch (Exception conEx)
        {
          //error no json content...
          LogService.LogError("RESTServiceBase: RESTServiceCall(Decode error):" + conEx.ToString());
          returnModel.Error = new ABXRESTError() { Code = ABXRESTErrorCode.DeserializeError, Message = conEx.Message };
        }
        return returnModel;
      }
      catch (Exception ex)
      {
        LogService.LogError("RESTServiceBase: RESTServiceCall:" + ex.ToString());
        // Callers such as MicroServiceInterface treat null as a failed call and must check for it
        // before reading Error.
        return null;
      }
    }

    public async Task<GetAllConnectionDetailsResponse> GetAllConnectionDetails(GetAllConnectionDetailsRequest request)
    {
      try
      {
        GetAllConnectionDetailsResponse returnModel = new GetAllConnectionDetailsResponse() { Error = new ABXRESTError() { Code = ABXRESTErrorCode.Success } };
        string serverData = await RESTServiceCall("get", string.Empty);
        try
        {
          // An empty or null body falls through with the Success code still set and ServerDetails
          // left null; LoadTopLevelAddresses then sees no servers.
          if (!string.IsNullOrEmpty(serverData))
          {
            if (serverData.ToLower().StartsWith("{\"code\""))
            {
              returnModel.Error = JsonConvert.DeserializeObject<ABXRESTError>(serverData);
            }
            else
            {
              returnModel.ServerDetails = JsonConvert.DeserializeObject<List<ServiceAddress>>(serverData);
            }
          }
        }
        catch (JsonReaderException jrEx)
        {
          LogService.LogError("RESTServiceBase: RESTServiceCall(JsonReaderException):" + jrEx.ToString());
          returnModel.Error = new ABXRESTError() { Code = ABXRESTErrorCode.DeserializeError, Message = jrEx.Message };
        }
        catch (Exception conEx)
        {
          //error no json content...
          LogService.LogError("RESTServiceBase: RESTServiceCall(Decode error):" + conEx.ToString());
          returnModel.Error = new ABXRESTError() { Code = ABXRESTErrorCode.DeserializeError, Message = conEx.Message };
        }
        return returnModel;
      }
      catch (Exception ex)
      {
        LogService.LogError("RESTServiceBase: RESTServiceCall:" + ex.ToString());
        return null;
      }
    }
  }

  public static class EnumerableExtensions
  {
    /// <summary>
    /// Reads ICollection.Count directly when it is available, and otherwise walks the sequence
    /// once, counting each MoveNext that returns true.
    /// </summary>
    public static int Count(this System.Collections.IEnumerable enumerable)
    {
      if (enumerable is System.Collections.ICollection collection)
      {
        return collection.Count;
      }

      System.Collections.IEnumerator enumerator = enumerable.GetEnumerator();
      int count = 0;
      while (enumerator.MoveNext())
      {
        count++;
      }
      return count;
    }

    /// <summary>
    /// For an IList the indexer is used. Any other sequence is advanced index+1 times, so an index
    /// of 2 calls MoveNext three times and returns the third item.
    /// </summary>
    public static object ItemAt(this System.Collections.IEnumerable enumerable, int index)
    {
      if (enumerable is System.Collections.IList list)
      {
        return list[index];
      }

      System.Collections.IEnumerator enumerator = enumerable.GetEnumerator();
      for (int i = 0; i <= index; i++)
        enumerator.MoveNext();

      return enumerator.Current;
    }
  }

}
