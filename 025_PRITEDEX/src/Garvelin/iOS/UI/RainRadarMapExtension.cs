/*
 * Downloads a short hourly series of rain radar images from a discovered service and loops through
 * them as an animation. Setup starts initialisation on a background task, and every reachability
 * change starts it again. It resolves the service address, fetches the bounding box, then saves
 * one PNG per hour offset to disk and loads each with reduced alpha. A one-minute timer downloads
 * again when the clock hour changes, and a one-second timer moves to the next frame and refreshes
 * the dynamic layer. RainRadarDynamicLayerPainter reads CurrentImage, CurrentImageDate and the
 * bounds, and the state flags are shared across timer callbacks, background tasks and event
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using PRITEDEX.Freedom.Settings;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.Microservice;
using Garvelin.Core;
using Garvelin.iOS.MapEngine;
using Garvelin.MapEngine;
using Garvelin.OSX.Graphics;
using CoreGraphics;
using Newtonsoft.Json;
using UIKit;
using System.Runtime.Serialization;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Garvelin.iOS.UI
{
  /// <summary>
  /// Shape of the JSON returned by the /boundingbox request, with keys topLeft and bottomRight.
  /// </summary>
  [DataContract]
  public class RainRadarBoundingBox
  {
    [DataMember(Name = "topLeft")]
    public Location TopLeft { get; set; }

    [DataMember(Name = "bottomRight")]
    public Location BottomRight { get; set; }
  }

  public class RainRadarMapExtension : MapExtension
  {
    /// <summary>
    /// One static HttpClient, shared by every instance and every request.
    /// </summary>
    private static HttpClient _httpClient = new HttpClient();
    private readonly IDiscoveryService _discoveryService;

    private RainRadarDynamicLayerPainter _rainRadarDynamicLayerPainter;

    /// <summary>
    /// Clock hour of the last download. The starting value of -1 makes the first check download.
    /// </summary>
    private int _lastHour = -1;
    private UIImage[] _rainRadarImages;
    /// <summary>
    /// Index into both _intervals and _rainRadarImages for the frame being shown.
    /// </summary>
    private int _frameCounter;

    private bool _haveBoundingBox;
    private bool _haveImages;

    private string _rainRadarFolder;
    private string _serviceAddress;

    private bool _enabled;
    private bool _inProgress;
    private readonly SemaphoreSlim _setupLock = new SemaphoreSlim(1, 1);
    /// <summary>
    /// Hour offsets to request. This stays null until SetupNetwork succeeds in resolving an
    /// address.
    /// </summary>
    private int[] _intervals;

    public UIImage CurrentImage { get; private set; }

    public DateTime CurrentImageDate { get; private set; }
    /// <summary>
    /// Requires a bounding box, at least one loaded image, and tiles turned off. Both the animation
    /// timer and the painter depend on this.
    /// </summary>
    public bool Active { get { return _haveBoundingBox && _haveImages && !SettingsManager.UseRainRadarTiles; } }

    public Location TopLeftBounds { get; private set; }
    public Location BottomRightBounds { get; private set; }


    public RainRadarMapExtension()
    {
      _discoveryService = UIContext.Actx.GetService<IDiscoveryService>();

      // Default bounds, used until DownloadBoundingBox replaces them.
      TopLeftBounds = new Location(60.4934, -14.9515);
      BottomRightBounds = new Location(41.7389, 20.4106);

      _rainRadarFolder = Path.Combine(SystemSettings.Current.DataDirectory, "RainRadar");
      if (!Directory.Exists(_rainRadarFolder))
        Directory.CreateDirectory(_rainRadarFolder);
      Reachability2.Instance.ReachabilityUpdated += Instance_ReachabilityUpdated;



    }

    public override string Identifier => "RAIN_RADAR";

    private void Instance_ReachabilityUpdated(object sender, ReachabilityEventArgs e)
    {
      // Each reachability change starts a new attempt. The flag checks in
      // AttemptNetworkInitialisation turn it into a no-op once radar is enabled or while an
      // attempt is in progress.
      Task.Run(AttemptNetworkInitialisation);
    }

    public override void Setup()
    {
      _rainRadarDynamicLayerPainter = new RainRadarDynamicLayerPainter(this, MapSceneManager);
      DynamicLayerPainters.Add(_rainRadarDynamicLayerPainter);
      

      // System.Timers timers raise Elapsed on thread-pool threads, so both handlers run off the
      // main thread.
      Timer weatherUpdateTimer = new Timer(60000);
      weatherUpdateTimer.Elapsed += (s, e) =>
                                    {
                                      CheckIfDownloadRequired();
                                    };
      weatherUpdateTimer.Start();

      var timer = new Timer(1000d);
      timer.Elapsed += (s, e) =>
      {
        OnAnimationTimerElapsed();
      };
      timer.Start();

      SettingsManager.ShowRainRadarSettingChanged += WeatherSettingChanged;
      SettingsManager.ShowWeatherSettingChanged += WeatherSettingChanged;


      Task.Run(AttemptNetworkInitialisation);
    }

    private async Task AttemptNetworkInitialisation()
    {
      // The flags are checked before the semaphore is taken, so two callers can both get past this
      // point. The semaphore then makes them run one at a time.
      if (!_inProgress && !_enabled)
      {
        if (Reachability2.Instance.IsReachable)
        {
          await _setupLock.WaitAsync();

          try
          {
            _inProgress = true;

            await SetupNetwork();

          }
          catch (Exception e)
          {
            Logging.Instance.LogException("Rain Radar Network Initialisation failed", e);
            // _inProgress is reset here only on an exception. In other cases it is reset later by
            // the bounding box or download tasks.
            _inProgress = false;
          }
          finally
          {
            _setupLock.Release();
          }
        }
      }
    }
    private async Task SetupNetwork()
    {
      Logging.Instance.LogInformation("Rain Radar Service request address..");
      _serviceAddress = await _discoveryService.ResolveEndpointUrl(MicroserviceConfig.GarvelinRainRadar);

      // With no address, setup stops and _inProgress is reset, so the next reachability change can
      // try again.
      if (string.IsNullOrEmpty(_serviceAddress))
      {
        Logging.Instance.LogError("Rain Radar Service FAIL url empty");
        _inProgress = false;
        return;
      }
      Logging.Instance.LogInformation("Rain Radar Service URL " + _serviceAddress);

      // Five frames, from two hours before now to two hours after.
      _intervals = new int[5] { -2, -1, 0, 1, 2 };
      _rainRadarImages = new UIImage[_intervals.Length];

      // The bounding box is fetched on its own task, and SetupNetwork does not wait for it. The
      // download that follows runs only after the fetch succeeds.
      GetBoundingBox(() =>
                     {
                       CheckIfDownloadRequired(true);
                     });

      // _frameCounter is 0 on the first run, so this gives now minus two hours. The image slot is
      // still null here because no download has finished yet.
      CurrentImageDate = DateTime.Now.AddHours(_intervals[_frameCounter]);

      if (_frameCounter < _rainRadarImages.Length)
      {
        CurrentImage = _rainRadarImages[_frameCounter];
      }
    }

    /// <summary>
    /// Only turning a setting on triggers work. Turning it off leaves the images in place, and
    /// CheckIfDownloadRequired and the painter skip them.
    /// </summary>
    private void WeatherSettingChanged(object sender, EventArgs<bool> e)
    {
      if (e.Value)
      {
        if (!_haveBoundingBox)
        {
          GetBoundingBox(() =>
                         {
                           CheckIfDownloadRequired(true);
                         });
        }
        else
        {
          CheckIfDownloadRequired(true);
        }
      }
    }

    private void OnAnimationTimerElapsed()
    {
      try
      {
        if (!Active)
        {
          return;
        }

        // Wraps after the last offset, so the frames go 0 to 4 and then back to 0. At 14:xx, frame
        // 4 shows 16:00.
        _frameCounter++;
        if (_frameCounter >= _intervals.Length)
        {
          _frameCounter = 0;
        }

        CurrentImage = _rainRadarImages[_frameCounter];
        // The frame time comes from the current clock, not from the download time, so the label
        // moves forward as the hour changes.
        CurrentImageDate = DateTime.Now.AddHours(_intervals[_frameCounter]);

        if (SettingsManager.ShowRainradarOnMap &&
            SettingsManager.ShowWeatherOnMap &&
            !SettingsManager.UseRainRadarTiles)
        {
          MapSceneManager.RefreshDynamicLayer();
        }

      }
      catch (Exception e)
      {
        Logging.Instance.LogError("OnAnimationTimerElapsed", e);
      }
    }

    private void CheckIfDownloadRequired(bool downloadNow = false)
    {
      if (!SettingsManager.ShowRainradarOnMap ||
          !SettingsManager.ShowWeatherOnMap ||
          SettingsManager.UseRainRadarTiles)
      {
        return;
      }

      // New hour (any change from the stored hour, including 23 to 0), or forced.
      if (((_lastHour != DateTime.Now.Hour) || (_lastHour == 23 && DateTime.Now.Hour == 0)) || downloadNow)
      {
        _lastHour = DateTime.Now.Hour;
        DownloadRainRadarImages();
      }
    }

    /// <summary>
    /// Each DownloadImage call starts at once inside the loop. The wait for all of them happens on
    /// a background task, so this method returns straight away.
    /// </summary>
    private void DownloadRainRadarImages()
    {
      if (!_haveBoundingBox)
      {
        return;
      }

      Logging.Instance.LogInformation("Downloading Rain Radar images");
      try
      {
        int index = 0;
        List<Task> tasks = new List<Task>();
        foreach (int hourOffset in _intervals)
        {
          tasks.Add(DownloadImage(index, hourOffset));
          index++;
        }

        Task.Run(async () =>
                 {
                   try
                   {
                     await Task.WhenAll(tasks);
                     bool imagesAvailable = false;
                     for (int i = 0; i < _rainRadarImages.Length; i++)
                     {
                       if (_rainRadarImages[i] != null)
                       {
                         imagesAvailable = true;
                       }
                     }
                     // True if any slot holds an image. If 3 of 5 downloads succeed, radar is
                     // enabled, and frames with no image show only the caption.
                     _haveImages = imagesAvailable;
                     _enabled = _haveImages;
                     Logging.Instance.LogInformation($"All Rain Radar images downloaded, _enabled={_enabled}");
                   }
                   catch (Exception e)
                   {
                     Logging.Instance.LogError("DownloadRainRadarImages() Error awaiting rain radar images " + e.Message);
                   }

                   // Reset whether the wait succeeded or threw.
                   _inProgress = false;
                 });
      }
      catch (Exception e)
      {
        Logging.Instance.LogError("DownloadRainRadarImages() failed to download rain radar images " + e.Message);
        _inProgress = false;
      }

    }

    private async Task DownloadImage(int index, int timeOffset)
    {
      Console.WriteLine($"DownloadImage index {index} offset {timeOffset}");
      // The slot is cleared first, so a failed download leaves null in place of the previous
      // frame.
      _rainRadarImages[index] = null;

      // Offset -2 gives the file rainradar-2hr.png and the query ?hour=-2. Each offset overwrites
      // the same file on every download.
      string filename = $"rainradar{timeOffset}hr.png";
      string file = Path.Combine(_rainRadarFolder, filename);

      string url = $"{_serviceAddress}?hour={timeOffset}";

      bool downloadOk = false;
      try
      {
        var response = await _httpClient.GetAsync(url);
        response.EnsureSuccessStatusCode();

        using (var httpStream = await response.Content.ReadAsStreamAsync())
        {
          using (var fileStream = File.Create(file))
          {
            Console.WriteLine("Saving file " + file);
            httpStream.Seek(0, SeekOrigin.Begin);
            httpStream.CopyTo(fileStream);
          }
        }

        downloadOk = true;
      }
      catch (Exception e)
      {
        Logging.Instance.LogError("Failed to download Rain Radar image " + url + " : " + e.Message);
      }

      if (downloadOk)
      {
        try
        {
          FileInfo fileInfo = new FileInfo(file);
          // A file of 1000 bytes or less is not loaded, and its slot stays null.
          if (File.Exists(file) && fileInfo != null && fileInfo.Length > 1000)
          {
            var image = UIImage.FromFile(file);
            if (image != null)
            {
              // Stored as a copy with alpha 0.6, keeping the source image's scale.
              _rainRadarImages[index] = image.CGImage.AdjustAlpha(0.6f, (float)image.CurrentScale);
              Console.WriteLine($"Stored index {index} as {filename}");
            }
            else
            {
              Logging.Instance.LogError("Could not convert Rain Radar image " + file);
            }
          }
        }
        catch (Exception e)
        {
          Logging.Instance.LogError("Failed to load Rain Radar image " + file + " : " + e.Message);
        }
      }
    }

    /// <summary>
    /// The callback runs on the background task, and only after a bounding box has been fetched. On
    /// any other outcome _inProgress is reset.
    /// </summary>
    private void GetBoundingBox(Action boundingBoxLoadedAction)
    {
      Task.Run(async () =>
               {
                 if (!string.IsNullOrEmpty(_serviceAddress))
                 {
                   if (await DownloadBoundingBox())
                   {
                     _haveBoundingBox = true;
                     boundingBoxLoadedAction();
                   }
                   else
                   {
                     _inProgress = false;
                   }
                 }
                 else
                 {
                   _inProgress = false;
                 }
               });
    }

    private async Task<bool> DownloadBoundingBox()
    {
      bool result = false;
      //Request bounding box..
      try
      {
        string url = _serviceAddress + "/boundingbox";
        // The bounds are assigned only after the whole response has been deserialised. If anything
        // throws, they keep their previous values and the method returns false.
        var boundingBox = JsonConvert.DeserializeObject<RainRadarBoundingBox>(await _httpClient.GetStringAsync(url));
        TopLeftBounds = boundingBox.TopLeft;
        BottomRightBounds = boundingBox.BottomRight;
        Logging.Instance.LogInformation($"Rain Radar - got bounding box: ({TopLeftBounds.Latitude}, {TopLeftBounds.Longitude}) - ({BottomRightBounds.Latitude}, {BottomRightBounds.Longitude})");
        result = true;
      }
      catch (Exception e)
      {
        Logging.Instance.LogError("RainRadarMapExtension - Failed to obtain bounding box: " + e.Message);
      }

      return result;
    }


  }
}
