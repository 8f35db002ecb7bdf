/*
 * Draws a grid of wind-barb images over the visible map, each picked by wind speed and rotated to
 * the wind direction at its location. Images load from PNG files when the layer is enabled and are
 * disposed when it is disabled. Draw switches this on or off on every call. Draw and the Enable
 * setter both lock on the painter, and C# locks are re-entrant, so Draw can set Enable while
 * holding the lock.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using PRITEDEX.Freedom.DataAccess.WeatherTypes;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;
using Garvelin.Charts.Management;
using Garvelin.Components.Common;
using Garvelin.Core;
using Garvelin.Weather;
using CoreGraphics;
using UIKit;
using Garvelin.OSX.Graphics;
namespace Garvelin.iOS.MapEngine
{
	public class WindRendererDynamicLayerPainter : IDynamicLayerPainter
	{
		private readonly WindService _windService = WindService.Instance;
		/// <summary>
		/// Keyed by speed in knots, taken from each file name, so 15.png serves 15. A file name
		/// that does not parse as an integer makes int.Parse throw.
		/// </summary>
		private readonly IDictionary<int, UIImage> _windBarbImages;

		public Distance WindAltitude { get; set; }
		public WindService WindService
		{
			get
			{
				return _windService;
			}
		}
		public bool Enable
		{
			get
			{
				return _windBarbImages.Count > 0;
			}
			set
			{
				lock (this)
				{
					if (value && _windBarbImages.Count == 0)
					{
						foreach (string file in Directory.GetFiles(Path.Combine(SystemSettings.Current.ImageDirectory, "windbarbs"), "*.png"))
						{
							_windBarbImages.Add(int.Parse(Path.GetFileNameWithoutExtension(file)), UIImage.FromFile(file));
						}
					}
					if (!value)
					{
						foreach (var img in _windBarbImages.Values)
						{
							img.Dispose();
						}
						_windBarbImages.Clear();
					}
				}
			}
		}

		public bool HideWhenZoomedOut => false;

		public WindRendererDynamicLayerPainter(IMapSceneManager mapView)
		{
			_windBarbImages = new Dictionary<int, UIImage>();
			WindAltitude = Distance.Zero;
		}

		public void Draw(CGContext context, RectangleF rect, AreaCoordinateConvertor coordinateConvertor)
		{
			// Below this scale, or with weather or wind display off, the images are released and
			// nothing is drawn.
			if (!SettingsManager.ShowWeatherOnMap || !SettingsManager.ShowWindWithWeather || coordinateConvertor.Scale < 0.000015259022f)
			{
				Enable = false;
				return;
			}
			lock (this)
			{

				try
				{
					Enable = true;
					var largestCanvasDimension = (int)FastMaths.Largest(coordinateConvertor.CanvasSize.Height, coordinateConvertor.CanvasSize.Width);
					// Sets one barb per 512 canvas units of the larger side, with a minimum of 2.
					// A side of 1536 gives 3, and 768 gives 1, which is raised to 2.
					int pointScale = largestCanvasDimension / 512;
					if (pointScale < 2)
					{
						pointScale = 2;
					}

					var bounds = coordinateConvertor.GlobalPixelBounds;
					// The spacing in global pixels is the shorter bounds side divided by that
					// count. For example, 2000 by 3000 with a count of 3 gives about 666.7.
					var windDistance = (bounds.Width > bounds.Height ? bounds.Height : bounds.Width) / pointScale;

					// Starts snap down to a multiple of the spacing and move one step further out,
					// and ends run one step past the bounds. This keeps edge barbs drawn and at
					// fixed global positions while panning. With Y at 1000 and spacing 666.7,
					// startY is 0.
					var startY = ((int)(bounds.Y / windDistance) * windDistance) - windDistance;
					var startX = ((int)(bounds.X / windDistance) * windDistance) - windDistance;

					var maxY = bounds.Y + bounds.Height + windDistance;
					var maxX = bounds.X + bounds.Width + windDistance;

					for (float y = startY; y < maxY; y += windDistance)
					{
						for (float x = startX; x < maxX; x += windDistance)
						{
							var location = ChartManager.Instance.PixelToLatitudeLongitude(x, y);
							var point = _windService.GetPoint((float)location.Latitude, (float)location.Longitude, WindAltitude, false);
							var velocity = point.Velocity;
							PointF canvasPoint = coordinateConvertor.ToCanvasCoordinate(location);
							var windImage = GetImageForWindSpeed(velocity.Speed.Knots);

							// Saving and restoring state around each barb stops the translations
							// and rotations from adding up across the grid.
							context.SaveState();
							try
							{
								context.TranslateCTM(canvasPoint.X, canvasPoint.Y);
								context.RotateCTM(velocity.Direction.Radians);
								// A 96-unit square centred on the origin puts the barb's centre on
								// the grid point.
								windImage.Draw(new CGRect(-48, -48, 96, 96));
							}
							finally
							{
								context.RestoreState();
							}
						}
					}
				}
				catch (Exception e)
				{
					// Any exception ends the whole grid for this draw and is only written to the
					// console.
					Console.WriteLine("WindRendererDynamicLayerPainter.Draw() - {0}", e);
				}
			}
		}

		private void ShowWindInfo(CGContext context, WindVelocity velocity, PointF pt)
		{
			context.SetFillColor(0, 0, 0, 1);
			CoreGraphicsHelper.DrawString(context, 12, new CGPoint(pt.X, pt.Y + 32), velocity.ToString());
		}

		private UIImage GetImageForWindSpeed(float speedKnots)
		{
			// Rounds to the nearest multiple of 5, then steps down by 5 until an image exists. For
			// example, 13.4 becomes 13 with remainder 3, giving 15, while 12 gives 10.
			int speedForImage = (int)Math.Round(speedKnots);

			int delta = speedForImage % 5;
			speedForImage = speedForImage - delta;
			if (delta > 2)
			{
				speedForImage += 5;
			}

			while (!_windBarbImages.ContainsKey(speedForImage))
			{
				speedForImage -= 5;
			}

			return _windBarbImages[speedForImage];
		}
	}
}
