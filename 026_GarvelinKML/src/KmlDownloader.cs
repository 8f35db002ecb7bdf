/*
 * Downloads KML or KMZ content by URL and hands it to the parent KmlFile's manager for parsing.
 * Prepare starts a background loop that waits for service discovery and then fills a host
 * whitelist. Until that loop finishes, requests go out without a bearer token.
 * DownloadKmlFileAsync shares one in-flight task per URL, and ProcessDownloadAsync lets at most
 * three downloads run at once through a semaphore. ProcessDownloadAsync also resolves relative
 * URLs, forces https and chooses KMZ or KML handling from the first bytes. MakeHttpGetRequest adds
 * credentials and an encrypted URL header, and it returns null on any failure.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Common;
using Garvelin.Components.Authentication;
using Garvelin.Components.Common.Services;
using Garvelin.Components.Common;
using Garvelin.Components.Microservice;
using Garvelin.Components.Network;
using Garvelin.Components.Secrets;
using Garvelin.ThunderCloud;

namespace Garvelin.KML
{
    public class KmlDownloader : IKmlDownloader, IDisposable
    {
        private readonly ISecretsService _secretsService;
        private readonly IOidcCredentialsStorage _storage;
        private readonly IDiscoveryService _discoveryService;
        private readonly ITaskLauncherService _taskLauncher;
        private readonly IAppLifecycleEventsSource _lifecycle;
        private readonly HttpClient _basicKmlDownloaderHttpClient;
        /// <summary>
        /// Holds lowercase host names only, so lookups must lowercase Uri.Host as well; it is
        /// filled once by the background task and read only after _urlWhiteListPopulated is set.
        /// </summary>
        private readonly HashSet<string> _urlWhiteList = new HashSet<string>();
        private readonly SemaphoreSlim _downloadThrottle;
        /// <summary>
        /// Keyed by the URL string exactly as the caller passed it, before relative resolution or
        /// the https rewrite.
        /// </summary>
        private readonly ConcurrentDictionary<string, Task> _activeDownloads;
        private const int maxConcurrentDownloads = 3;
        private bool _urlWhiteListPopulated;
        private bool _isDisposed;

        public KmlDownloader(IObbetixWebClient webClient, ISecretsService secretsService, IOidcCredentialsStorage storage, IDiscoveryService discoveryService, ITaskLauncherService taskLauncher, IAppLifecycleEventsSource lifecycle)
        {
            _storage = storage;
            _secretsService = secretsService;
            _discoveryService = discoveryService;
            _taskLauncher = taskLauncher;
            _lifecycle = lifecycle;
            // A single client is kept for the life of the instance; a request that takes longer
            // than 20 seconds throws, and MakeHttpGetRequest turns that into null.
            _basicKmlDownloaderHttpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
            _basicKmlDownloaderHttpClient.DefaultRequestHeaders.UserAgent.ParseAdd("GoogleEarth/5.1.3533.1731 (X11; Linux 2.6.31.0; en-US; kml:2.2; client:Free; type:default)");
            // Initial and maximum count are both 3, so no more than three ProcessDownloadAsync
            // calls can be past WaitAsync at once.
            _downloadThrottle = new SemaphoreSlim(maxConcurrentDownloads, maxConcurrentDownloads);
            _activeDownloads = new ConcurrentDictionary<string, Task>();
        }

        public void Prepare()
        {
            _taskLauncher.LaunchTask(async () =>
            {
                // wait for our hosts address to be discovered
                Logging.Instance.LogInformation("Waiting to load whitelist..");
                // Polls once a second and asks discovery to resolve the webfeed endpoint on each
                // pass; if the app begins destroying, it returns without populating, so the flag
                // stays false.
                while (!_discoveryService.IsReady)
                {
                    await Task.Delay(1000);
                    if (_lifecycle.CurrentState == AppLifecycleState.Destroying) return;
                    await _discoveryService.ResolveEndpointUrl(MicroserviceConfig.GarvelinKmlWebfeed);
                }

                PopulateWhitelist();
                // Set only after PopulateWhitelist returns, so MakeHttpGetRequest never uses a
                // half-filled set.
                _urlWhiteListPopulated = true;
            }, TaskLaunchOption.Background);
        }

        public async Task DownloadKmlFileAsync(string url, KmlFile kmlFile)
        {
            if (_isDisposed) throw new ObjectDisposedException(nameof(KmlDownloader));

            // Check if there's already an active download for this URL
            if (_activeDownloads.TryGetValue(url, out var existingDownload))
            {
                // Callers asking for a URL that is already being fetched await the same task and
                // so see its exception too; they do not take another semaphore slot.
                await existingDownload;
                return;
            }

            // Create a new task for this download
            var downloadTask = ProcessDownloadAsync(url, kmlFile);
            _activeDownloads.TryAdd(url, downloadTask);

            try
            {
                await downloadTask;
            }
            finally
            {
                // Remove from dictionary when done
                _activeDownloads.TryRemove(url, out _);
            }
        }

        private async Task ProcessDownloadAsync(string url, KmlFile kmlFile)
        {
            // A blank URL completes with no request and no exception.
            if (string.IsNullOrWhiteSpace(url)) return;

            await _downloadThrottle.WaitAsync();

            try
            {
                if (!url.ToLower().StartsWith("http"))
                {
                    var path = kmlFile.Path;
                    url = path.Substring(0, path.LastIndexOf('/') + 1) + url;
                }

                if (url.ToLower().StartsWith("http://"))
                    url = "https://" + url.Substring("http://".Length);

                Console.WriteLine("Downloading KML from " + url);
                var bytes = await MakeHttpGetRequest(url);
                // Null stands for every failure inside MakeHttpGetRequest, which has already
                // logged the cause.
                if (bytes == null)
                    throw new ArgumentException("kml null bytes");

                Console.WriteLine($"KML Downloaded {bytes.Length} bytes");

                if (IsKmzFile(bytes))
                {
                    await ProcessKmzFileAsync(url, bytes, kmlFile);
                    return;
                }

                await ProcessKmlFileAsync(url, bytes, kmlFile);
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError($"KmlDownloader {ex.Message} {url}");
                // Rethrowing lets DownloadKmlFileAsync and any shared awaiters observe the
                // failure, while finally still frees the semaphore slot.
                throw;
            }
            finally
            {
                _downloadThrottle.Release();
            }
        }

        /// <summary>
        /// ZIP archives, KMZ included, begin with "PK" (0x50 0x4B); anything else, including fewer
        /// than two bytes, is treated as plain KML.
        /// </summary>
        private bool IsKmzFile(byte[] bytes) =>
            bytes.Length >= 2 && bytes[0] == 0x50 && bytes[1] == 0x4B;

        private async Task<KmlFile> ProcessKmzFileAsync(string url, byte[] bytes, KmlFile kmlFile)
        {
            // When ExpandKmz returns null, nothing is read; ProcessDownloadAsync ignores the
            // returned file.
            var kmz = kmlFile.kmlManager.ExpandKmz(url, bytes, kmlFile);
            if (kmz != null)
            {
                kmz.Path = url;
                kmz.Read(false);
            }
            return kmz;
        }

        private async Task<KmlFile> ProcessKmlFileAsync(string url, byte[] bytes, KmlFile kmlFile)
        {
            // Decodes as UTF-8 regardless of any encoding the document declares.
            var content = System.Text.Encoding.UTF8.GetString(bytes);
            // Read as the KMZ's file is, so its placemarks are there for the search and the map.
            kmlFile.kmlManager.AddKmlFile(content, kmlFile, url)?.Read(false);
            return null;
        }

        private async Task<byte[]> MakeHttpGetRequest(string url)
        {
            using (var requestMessage = new HttpRequestMessage())
            {
                try
                {
                    var modUrl = new Uri(url);
                    // Adds a bearer token only for whitelisted hosts, and only once the whitelist
                    // is ready; before then, every host is sent without Authorization.
                    if (_urlWhiteListPopulated && _urlWhiteList.Contains(modUrl.Host.ToLowerInvariant()))
                    {
                        var credentials = await _storage.GetCredentials(CancellationToken.None);
                        if (credentials == null || string.IsNullOrEmpty(credentials.AccessToken))
                            throw new ArgumentException("null/empty credentials");

                        requestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", credentials.AccessToken);
                    }

                    var encryptionKey = _secretsService.GetSecret("AES_EncryptionKey");
                    // Checked on every request; a missing key or one shorter than 8 characters
                    // yields null without sending anything.
                    if (string.IsNullOrEmpty(encryptionKey) || encryptionKey.Length < 8)
                        throw new ArgumentException("encrypt key not available or too short");

                    requestMessage.Method = HttpMethod.Get;
                    // Carries an encrypted copy of the final, already rewritten URL.
                    requestMessage.Headers.Add("garvelin", CryptoHelper.Encrypt(url, encryptionKey));
                    requestMessage.RequestUri = new Uri(url);

                    using (var response = await _basicKmlDownloaderHttpClient.SendAsync(requestMessage))
                    {
                        // A non-success status throws here and is caught by the outer catch, which
                        // returns null.
                        response.EnsureSuccessStatusCode();
                        try
                        {
                            return await response.Content.ReadAsByteArrayAsync();
                        }
                        catch (Exception ex)
                        {
                            Logging.Instance.LogError($"KmlDownloader.MakeHttpGetRequest 1 {ex.Message}   {url}");
                            return null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logging.Instance.LogError($"KmlDownloader.MakeHttpGetRequest 2 {ex.Message}  {url}");
                    return null;
                }
            }
        }

        private void PopulateWhitelist()
        {
            var endpoints = new[]
            {
                MicroserviceConfig.GarvelinKmlWebfeed,
                MicroserviceConfig.GarvelinKmzDrones,
                MicroserviceConfig.GarvelinKmzGis
            };

            foreach (var endpoint in endpoints)
            {
                // Keeps only the host of each discovered address, so ports and paths do not
                // matter; an address that fails to parse is logged and skipped.
                foreach (var url in _discoveryService.GetAddresses(endpoint))
                {
                    try
                    {
                        var modUrl = new Uri(url);
                        _urlWhiteList.Add(modUrl.Host.ToLowerInvariant());
                    }
                    catch (Exception ex)
                    {
                        Logging.Instance.LogError($"KmlDownloader whitelist parse failed: {url}, {ex.Message}");
                    }
                }
            }

            Logging.Instance.LogInformation($"KmlDownloader has whitelist count: {_urlWhiteList.Count}");
        }

        public void Dispose()
        {
            // A repeated call is a no-op; after the first call, DownloadKmlFileAsync throws
            // ObjectDisposedException.
            if (_isDisposed) return;
            _isDisposed = true;
            _downloadThrottle?.Dispose();
        }
    }
}
