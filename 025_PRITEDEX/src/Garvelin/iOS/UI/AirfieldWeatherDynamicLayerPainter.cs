/*
 * Draws a weather icon over each airfield in the visible map area whose latest METAR parses and is
 * no more than three hours old. Draw checks two settings first: if either is off, it disposes the
 * cached icons and returns. Otherwise it fills the icon cache if empty, turns the canvas corners
 * into a geographic region and asks the airfield service for the airfields in it. For each one it
 * parses the METAR and draws the matching icon. Because the icons are disposed whenever weather is
 * off, turning the settings back on reloads them from disk on the next Draw.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.IO;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Drawing;
using RectangleF = System.Drawing.RectangleF;
using Region = Garvelin.Components.Common.Region;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;
using Garvelin.Charts.Management;
using Garvelin.Components.Common;
using Garvelin.Core;
using Garvelin.iOS.MapEngine;
using Garvelin.Weather;
using CoreGraphics;
using UIKit;

namespace Garvelin.iOS.UI
{
  public class AirfieldWeatherDynamicLayerPainter : IDynamicLayerPainter
  {
    /// <summary>
    /// Icon cache keyed by weather type. It is empty until the first Draw with weather enabled, and
    /// it is emptied again, with its images disposed, when weather is disabled.
    /// </summary>
    private readonly IDictionary<WeatherIconType, UIImage> _weatherImages = new Dictionary<WeatherIconType, UIImage>();

    public AirfieldWeatherDynamicLayerPainter(IMapSceneManager mapView)
    {

    }

    public bool HideWhenZoomedOut { get { return true; } }

    public void Draw(CGContext context, RectangleF rect, AreaCoordinateConvertor coordinateConvertor)
    {
      if (!SettingsManager.ShowWeatherOnMap || !SettingsManager.ShowAirfieldWeatherOnMap)
      {
        UnloadWeatherImages();
        return;
      }

      LoadWeatherImages(_weatherImages);

      // The canvas origin and the far corner given by CanvasSize are the only two points used to
      // build the region passed to the airfield service.
      var topLeft = coordinateConvertor.ToLocation(PointF.Empty);
      var bottomRight = coordinateConvertor.ToLocation(coordinateConvertor.CanvasSize.Width, coordinateConvertor.CanvasSize.Height);

      var airfields = AirfieldService.Instance.GetAirfieldsInRegion(new Region(topLeft, bottomRight));

      for (int i = 0; i < airfields.Count; i++) 
      {
        var airfield = airfields[i];
        var rawMetar = WeatherDataManager.GetMetar(airfield.Icao);

        if (!string.IsNullOrEmpty(rawMetar))
        {
          var metarObj = MetarTafParser.ParseMetar(rawMetar);

          if (metarObj != null)
          {
            // Age is measured against the local clock in DateTime.Now. For example, a METAR valid
            // from 10:00 is drawn until 13:00 and skipped after that.
            if ((DateTime.Now - metarObj.ValidFrom).TotalMinutes <= 180)
            {
              var canvasPoint = coordinateConvertor.ToCanvasCoordinate(airfield.CenterLocation.Latitude,
                                                                       airfield.CenterLocation.Longitude);
                                                                       
              // Moves the origin to the airfield and rotates by the map rotation so the icon turns
              // with the map. The two calls after drawing undo these in reverse order, so each
              // airfield starts from the untransformed context.
              context.TranslateCTM(canvasPoint.X, canvasPoint.Y);
              context.RotateCTM(coordinateConvertor.RotationRadians);

              // metarObj.Icon must be one of the keys added in LoadWeatherImages.
              var img = _weatherImages[metarObj.Icon];

              // Offsetting by half the width and height centres the image on the airfield point,
              // which is now the origin.
              img.Draw(new CGPoint(-img.Size.Width / 2.0f, -img.Size.Height / 2.0f));

              context.RotateCTM(-coordinateConvertor.RotationRadians);
              context.TranslateCTM(-canvasPoint.X, -canvasPoint.Y);
            }
          }  
        }
      }
    }

    /// <summary>
    /// Fills the dictionary only when it is empty, so calling this on every frame costs just a
    /// count check. MediumRain reuses the same image object as LightRain instead of loading a
    /// separate file.
    /// </summary>
    private static void LoadWeatherImages(IDictionary<WeatherIconType, UIImage> images)
    {
        if (images.Count == 0)
        {
          images.Add(WeatherIconType.Sunny, GetWeatherImage("sun.png"));
          images.Add(WeatherIconType.LightRain, GetWeatherImage("rain.png"));
          images.Add(WeatherIconType.MediumRain, images[WeatherIconType.LightRain]);
          images.Add(WeatherIconType.HeavyRain, GetWeatherImage("heavyrain.png"));
          images.Add(WeatherIconType.Snow, GetWeatherImage("snow.png"));
          images.Add(WeatherIconType.HeavySnow, GetWeatherImage("heavysnow.png"));
          images.Add(WeatherIconType.Fog, GetWeatherImage("fog.png"));
          images.Add(WeatherIconType.Thunderstorm, GetWeatherImage("thunder.png"));
          images.Add(WeatherIconType.Danger, GetWeatherImage("danger.png"));
          images.Add(WeatherIconType.Overcast, GetWeatherImage("cloudy.png"));
          images.Add(WeatherIconType.SunnySpells, GetWeatherImage("suncloud.png"));
        }
      
    }

    private static UIImage GetWeatherImage(string filename)
    {
      // Images are read from the Weather subfolder of the configured image directory.
      return UIImage.FromFile(Path.Combine(SystemSettings.Current.ImageDirectory, "Weather", filename));
    }

    /// <summary>
    /// Disposes every cached image and clears the dictionary, so the next enabled Draw loads them
    /// again.
    /// </summary>
    private void UnloadWeatherImages()
    {
      if (_weatherImages.Count > 0)
      {
        foreach (var bmp in _weatherImages.Values)
        {
          bmp.Dispose();
        }

        _weatherImages.Clear();
      }
    }
  }
}
