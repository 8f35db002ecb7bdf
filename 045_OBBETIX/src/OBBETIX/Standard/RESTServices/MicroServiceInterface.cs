/*
 * Keeps a process-wide, lazily filled cache of service addresses fetched from a discovery service.
 * The host must set GetReachability and GetToken before the first load. A load gets a token,
 * builds the DiscoveryRESTService with it, and replaces the cache with every server that discovery
 * reports. GetAddress and GetAddressEndpointPath trigger that load on demand if it has not yet
 * succeeded. GetAddress also fetches single services that are missing from the cache. Every read
 * and write of the cache goes through _serversLock, and FailureCallback fires once per process on
 * the first failed load.
 */
using OBBETIX.Standard.RESTServices.Interfaces;
using OBBETIX.Standard.RESTServices.Logging;
using OBBETIX.Standard.RESTServices.Models;
using OBBETIX.Standard.RESTServices.Models.Requests;
using OBBETIX.Standard.RESTServices.Models.Responses;
using OBBETIX.Standard.RESTServices.Security;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace OBBETIX.Standard.RESTServices
{
  public static class MicroServiceInterface
  {
    /// <summary>
    /// Must be set before any load; LoadTopLevelAddresses throws ArgumentException if it is null,
    /// and returning false skips the load without counting it as a failure.
    /// </summary>
    public static Func<bool> GetReachability { get; set; }
    public static Action FailureCallback { get; set; }

    /// <summary>
    /// Supplies the token and discovery URL on first load, and a fresh token whenever
    /// GetTokenString is invoked with reauth true.
    /// </summary>
    public static Func<Task<MicroServiceServerInfo>> GetToken { get; set; }

    private const string TAG = nameof(DiscoveryRESTService);

    /// <summary>
    /// Set only by a load that returns at least one server; it stays false after an unreachable
    /// network, a missing token or an exception, so the next lookup retries the load.
    /// </summary>
    public static bool HasLoaded { get; private set; }

    private static List<ServiceAddress> _servers { get; set; } = new List<ServiceAddress>();
    private static string _token;
    /// <summary>
    /// Guarded by _failureCallbackLock, and never reset, so a later successful load does not allow
    /// the callback to run again.
    /// </summary>
    private static bool _failureCallbackRan;

    private static DiscoveryRESTService _discoveryService;

    public static async Task Init()
    {
      await LoadTopLevelAddresses();
    }

    private static object _serversLock = new object();
    private static object _failureCallbackLock = new object();

    public static async Task<ServiceAddress> GetAddress(string serviceName)
    {
      // A lookup may start the full discovery load; when it still has not loaded, or no discovery
      // client exists yet, the method returns null.
      if (!HasLoaded) await LoadTopLevelAddresses();
      if (!HasLoaded || _servers == null || _discoveryService == null)
      {
        return null;
      }
      bool exists;
      lock (_serversLock)
      {
        exists = _servers?.Exists(s => s.Name == serviceName) == true;
      }
      if (!exists)
      {
        // Services missing from the bulk list are fetched one by one, and a null or failed
        // response leaves the cache unchanged.
        GetConnectionDetailsResponse detailsResponse = await _discoveryService.GetConnectionDetails(new GetConnectionDetailsRequest() { MicroServiceType = serviceName });
        if (detailsResponse != null && detailsResponse.Error != null && detailsResponse.Error.Code == Models.Enums.ABXRESTErrorCode.Success)
        {
          lock (_serversLock)
          {
            // Each returned entry first removes any cached entry named serviceName, then is added;
            // if several entries carry that name, only the last one stays.
            detailsResponse.ServerDetails.ForEach(r =>
            {
              _servers.RemoveAll(s => s.Name == serviceName);
              _servers.Add(r);
            });
          }
        }
      }
      lock (_serversLock)
      {
        return _servers?.Where(s => s.Name == serviceName).FirstOrDefault();
      }
    }

    private static async Task LoadTopLevelAddresses()
    {
      // These guards run before the try block, so a missing delegate throws through Init,
      // GetAddress and GetAddressEndpointPath instead of being logged.
      if (GetReachability == null)
      {
        throw new ArgumentException("guard GetReachability null");
      }
      if (GetToken == null)
      {
        throw new ArgumentException("guard GetToken null");
      }
      // Returning here skips both HasLoaded and the failure callback, so lack of network is
      // retried later rather than reported.
      if (!GetReachability())
      {
        return;
      }
      bool ok = false;
      try
      {
        MicroServiceServerInfo serverInfo = await GetToken();
        if (serverInfo != null && serverInfo.Token != null)
        {
          LogService.LogInformation($"{TAG}: GetToken OK");
          _token = serverInfo.Token;
          // The security object gets the GetTokenString delegate rather than a fixed token, so a
          // reauth through that delegate updates _token for later calls.
          _discoveryService = new DiscoveryRESTService(serverInfo.ConfigDiscoveryUrl, new OAuth2ClientProvidedTokenRESTSecurity(GetTokenString));
          GetAllConnectionDetailsResponse detailResponse = await _discoveryService.GetAllConnectionDetails(new GetAllConnectionDetailsRequest());
          if (detailResponse != null)
          {
            lock (_serversLock)
            {
              _servers = detailResponse.ServerDetails;
              // A null list or an empty one leaves ok false, which counts as a failed load.
              ok = _servers?.Count > 0;
              if (ok)
              {
                LogService.LogInformation($"{TAG}: Discovery OK");
                LogAddressesInfo();
              }
              else
              {
                LogService.LogError($"{TAG}: Discovery FAIL no servers");
              }
            }
          }
          else
          {
            LogService.LogError($"{TAG}: Discovery FAIL empty respose");
          }
        }
        else
        {
          LogService.LogInformation($"{TAG}: GetToken FAIL null info/token");
        }
        HasLoaded = ok;
      }
      catch (Exception e)
      {
        LogService.LogError($"{TAG}: LoadTopLevelAddresses:", e);
      }
      // Every failed path lands here, including exceptions, but the lock and flag let
      // FailureCallback run only once across concurrent or repeated loads.
      if (!ok)
      {
        lock (_failureCallbackLock)
        {
          if (!_failureCallbackRan)
          {
            _failureCallbackRan = true;
            FailureCallback?.Invoke();
          }
        }
        return;
      }
    }

    public static string GetAddressEndpointPath(ServiceAddress serviceAddress, EndPoint endPoint)
    {
      return GetAddressEndpointPath(serviceAddress.Name, endPoint.Name);
    }

    public static string GetAddressEndpointPath(ServiceAddress serviceAddress, string endPointName)
    {
      return GetAddressEndpointPath(serviceAddress.Name, endPointName);
    }

    /// <summary>
    /// When nothing has loaded yet, this blocks the caller on a thread-pool run of the load. It
    /// returns an empty string for an unknown service, null when the service has no endpoint of
    /// that name, and otherwise the endpoint path.
    /// </summary>
    public static string GetAddressEndpointPath(string serviceName, string endPointName)
    {
      // bootstrap - sync wait
      if (!HasLoaded) Task.Run(async () => { await LoadTopLevelAddresses(); return; }).Wait();
      string url = string.Empty;

      ServiceAddress serviceAddress;
      lock (_serversLock)
      {
        serviceAddress = _servers?.Where(s => s.Name == serviceName).FirstOrDefault();
      }
      if (serviceAddress != null)
      {
        url = serviceAddress.EndPoints == null ? string.Empty : serviceAddress.EndPoints.Where(m => m.Name == endPointName).Select(p => p.Path).FirstOrDefault();
        // A path of exactly "/" becomes empty, so appending it to a base address adds nothing;
        // "/v1/items" is returned unchanged.
        if (!string.IsNullOrWhiteSpace(url) && url == "/")
        {
          url = string.Empty;
        }
      }

      return url;
    }

    private static void LogAddressesInfo()
    {
      foreach (ServiceAddress sa in _servers)
      {
        LogService.LogInformation($"{TAG}: '{sa.Name}'");
        if (sa.Addresses != null)
        {
          foreach (String address in sa.Addresses)
          {
            LogService.LogInformation($"{TAG}: '{sa.Name}' -> {address}");
          }
        }
        if (sa.EndPoints != null)
        {
          foreach (OBBETIX.Standard.RESTServices.Models.EndPoint ep in sa.EndPoints)
          {
            LogService.LogInformation($"{TAG}: '{sa.Name}' -> '{ep.Name}' -> {ep.Path}");
          }
        }
      }
    }

    /// <summary>
    /// Each get builds a new delegate. With false it just returns the cached token; with true it
    /// first calls GetToken and keeps the old token if the new info or its token is null.
    /// </summary>
    public static Func<bool, Task<string>> GetTokenString
    {
      get
      {
        return new Func<bool, Task<string>>(async (reauth) =>
        {
          if (reauth)
          {
            MicroServiceServerInfo serverInfo = await GetToken();
            if (serverInfo != null && serverInfo.Token != null)
            {
              LogService.LogInformation($"{TAG}: GetToken Reauth OK");
              _token = serverInfo.Token;
            }
          }
          return await Task.Run(() => { return _token; });
        });
      }
    }
  }
}
