/*
 * Manages vehicle icon images. Bundled aircraft icons in Images/AircraftIcons have file names
 * parsed as name, category and view parts. Each vehicle's chosen images are written to the data
 * directory under names built from its Id. Reads fall back to bundled default pictures when a
 * vehicle has no saved file. SetVehicleImages ties the parts together: it sizes a chosen bundled
 * top icon to the vehicle's current top image, saves it, and writes a half-size copy of the
 * matching side icon.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garvelin.Core;
using Foundation;
using System.Text;
using System.Drawing.Imaging;
using Garvelin.OSX.Graphics;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using CoreGraphics;
using UIKit;

namespace Garvelin.RoutePlan
{
	public class VehicleImageManager
	{
		/// <summary>
		/// Process-wide instance; SetVehicleImages also reads its bundled icon lists.
		/// </summary>
		public readonly static VehicleImageManager Shared = new VehicleImageManager ();
		
		private const string TOP_IMAGE_FORMAT = "{0}.top.png";
		private const string SIDE_IMAGE_FORMAT = "{0}.side.png";
		
		public static string VehicleImagePath {
			get {
				return DocumentManager.Instance.DataDirectory;
			}
		}
		
		public Vehicle Vehicle {
			get; set;
		}
		
		/// <summary>
		/// Starts with a default aircraft so the current-image getters work before any vehicle is
		/// assigned; its new Guid matches no saved file, so the bundled defaults come back.
		/// </summary>
		public VehicleImageManager ()
		{
			this.Vehicle = Aircraft.CreateDefaultVehicle();
		}
		
		/// <summary>
		/// The directory is listed on every access, so added or removed files show up without
		/// caching.
		/// </summary>
		private string[] AircraftImagePaths {
			get {
				return Directory.GetFiles (Path.Combine (NSBundle.MainBundle.ResourcePath, "Images", "AircraftIcons"));
			}
		}
		
		public IList<string> TopViewImagePaths {
			get {
				return AircraftImagePaths.FindAll ((string path) => { return path.EndsWith (".top.png"); });
			}
		}
		
		public IList<string> SideViewImagePaths {
			get {
				return AircraftImagePaths.FindAll ((string path) => { return path.EndsWith (".side.png"); });
			}
		}
		
		/// <summary>
		/// Splits the file name, minus its last extension, on dots: all but the last two parts form
		/// the name, followed by category and view. Example: "Piper.PA28.light.top.png" gives
		/// ("Piper.PA28", "light", "top"), and "light.top.png" gives an empty name. A name with no
		/// dot before the extension makes the index negative and throws.
		/// </summary>
		private static Tuple<string, string, string> GetAircraftIconInformation (string pathOrFilename)
		{
			string[] s = Path.GetFileNameWithoutExtension (pathOrFilename).Split ('.');
			StringBuilder sb = new StringBuilder ();
			for (int i = 0; i < s.Length - 2; i ++)
			{
				if (i > 0)
				{
					sb.Append ('.');
				}
				sb.Append (s[i]);
			}
			return new Tuple<string, string, string> (sb.ToString (), s[s.Length - 2], s[s.Length - 1]);
		}
		
		public static string GetAircraftNameFromPathOrFilename (string pathOrFilename)
		{
			return GetAircraftIconInformation (pathOrFilename).Item1;			
		}
		
		public static string GetAircraftCategoryFromPathOrFilename (string pathOrFilename)
		{
			return GetAircraftIconInformation (pathOrFilename).Item2;			
		}
		
		public static string GetAircraftNameAndCategoryFromPathOrFilename (string pathOrFilename)
		{
			Console.WriteLine (pathOrFilename);
			// Strips two extensions, so "Cessna.light.top.png" yields "Cessna.light".
			return Path.GetFileNameWithoutExtension (Path.GetFileNameWithoutExtension (pathOrFilename));
		}
		
		public static UIImage GetThumbnail (string path)
		{
			// The full-size image is disposed as soon as the 48 by 48 copy is made.
			using (UIImage fullSizeImage = UIImage.FromFile (path))
			{
				return fullSizeImage.Resize (false, 48, 48);
			}
		}
		
		public static UIImage ResizeImage (UIImage originalImage, float multiplier)
		{
			return originalImage.Resize (false, (float)originalImage.Size.Width * multiplier, (float)originalImage.Size.Height * multiplier);			
		}
		
		public static UIImage ResizeImage (CGImage originalImage, float multiplier)
		{
			// Pixel sizes are rounded, so a multiplier of 0.5 on a 75-pixel-wide image gives 38.
			return originalImage.Resize (false, (float)Math.Round (originalImage.Width * multiplier), (float)Math.Round (originalImage.Height * multiplier), true);			
		}
		
		private static string GetTopImagePath (Vehicle vehicle)
		{
			return Path.Combine (VehicleImageManager.VehicleImagePath, String.Format(TOP_IMAGE_FORMAT, vehicle.Id));
		}
		
		public UIImage GetCurrentTopImage ()
		{
			return GetTopImage (Vehicle);
		}

		public static UIImage GetTopImage (Vehicle vehicle)
		{
			string path = GetTopImagePath (vehicle);
			// A vehicle with no saved top image shows the bundled green plane.
			if(!File.Exists(path))
			{
				return UIImage.FromBundle(Path.Combine("Images", "Plane_Green.png"));
			}
			return ImageUtilities.LoadImageIntoMemory (path);
		}
		
		private string GetSideImagePath ()
		{
			return GetSideImagePath(Vehicle);
		}
		
		private static string GetSideImagePath (Vehicle vehicle)
		{
			return Path.Combine (VehicleImageManager.VehicleImagePath, String.Format (SIDE_IMAGE_FORMAT, vehicle.Id));
		}
		
		public UIImage GetCurrentSideImage ()
		{
			string path = GetSideImagePath();
			if (!File.Exists (path))
			{
				return UIImage.FromBundle (Path.Combine ("Images", "sideprofileplane.png"));
			}
			return ImageUtilities.LoadImageIntoMemory (path);
		}
		
		/// <summary>
		/// Only the two Id-named files are removed, and missing ones are skipped without error.
		/// </summary>
		public void DeleteImages (Vehicle vehicle)
		{
			string topImagePath = GetTopImagePath (vehicle);
			if (File.Exists (topImagePath))
			{
				File.Delete (topImagePath);
			}
			string sideImagePath = GetSideImagePath (vehicle);
			if (File.Exists (sideImagePath))
			{
				File.Delete (sideImagePath);
			}
		}
		
		public void SaveTopImage (Vehicle vehicle, UIImage image)
		{
			NSError error;
			// Above scale 1, the image is stored twice: at full resolution under a name with the
			// scale suffix, and scaled by 1/CurrentScale (0.5 at scale 2) under the plain top
			// name.
			if (image.CurrentScale > 1)
			{
				image.AsPNG().Save (Path.Combine(VehicleImageManager.VehicleImagePath, 
			                          	String.Format("{0}.top{1}.png", vehicle.Id, image.CurrentScale.GetFilenameScale())), 
			                   		false, out error);
				ResizeImage(image, 1.0f / (float)image.CurrentScale).AsPNG().Save(Path.Combine(VehicleImageManager.VehicleImagePath, String.Format(TOP_IMAGE_FORMAT, vehicle.Id)), false, out error);
			}
			else
			{
				string rawFile = GetTopImagePath (vehicle);
				// The old file is deleted before the new image is saved to the same path.
				if (File.Exists (rawFile))
				{
					File.Delete (rawFile);
				}
				image.CGImage.Image.Save(GetTopImagePath(vehicle), ImageFormat.Png);
			}
		}
		
		public void SaveSideImage (Vehicle vehicle, UIImage image)
		{			
			image.CGImage.Image.Save (Path.Combine(VehicleImageManager.VehicleImagePath, 
			                          String.Format("{0}.side{1}.png", vehicle.Id, image.CurrentScale.GetFilenameScale())), ImageFormat.Png);
		}

		public string SetVehicleImages (Vehicle vehicle, string topImageName)
		{			
			try
			{
				// The vehicle's present top image, or the bundled fallback, sets the size that the
				// new icon is scaled to.
				CGSize sizeRequiredByVehicle = GetTopImage (vehicle).Size;
				
				// topImageName must include the view part, for example "Cessna.light.top", because
				// it is compared with the whole file name plus ".png".
				string pathOfNewImage = Shared.TopViewImagePaths.Where (p => { return Path.GetFileName (p) == topImageName + ".png"; }).FirstOrDefault ();
				
				if (String.IsNullOrEmpty (pathOfNewImage))
				{
					// An unknown name returns an empty string, which SaveVehicleImages treats as
					// no change.
					return "";
				}
				
				UIImage topImage = UIImage.FromFile (pathOfNewImage);
				topImage = topImage.ResizeImage (false, (float)sizeRequiredByVehicle.Width, (float)sizeRequiredByVehicle.Height);
				
				SaveTopImage (vehicle, topImage);
				
				// The side icon is found by swapping the view suffix, so a top icon without a
				// matching side file makes the copy throw and the method return empty.
				string sideImagePath = pathOfNewImage.Replace (".top.png", ".side.png");
				string newNonScaledPath = Path.Combine (SettingsManager.DataDirectory, String.Format (SIDE_IMAGE_FORMAT, vehicle.Id));
				
				// Any existing side file is replaced: the bundled file is copied in, then
				// overwritten with a half-size version of the same icon.
				if (File.Exists(newNonScaledPath))
				{
					File.Delete (newNonScaledPath);
				}
				File.Copy (sideImagePath, newNonScaledPath);
				
				UIImage sideImage = UIImage.FromFile (pathOfNewImage.Replace (".top.png", ".side.png"));
				sideImage = ResizeImage (sideImage.CGImage, 0.5f);
				sideImage.CGImage.Image.Save (Path.Combine (newNonScaledPath), ImageFormat.Png);
				
				// Returns the chosen icon's name without ".png", for example "Cessna.light.top".
				return Path.GetFileNameWithoutExtension (pathOfNewImage);
			}
			catch (Exception ex)
			{
				// Any failure is logged and reported as an empty string; files written before the
				// failure stay in place.
				Common.Logging.Instance.LogError("SetVehicleImages", ex);
				return "";
			}
		}
		
		public static void SetExtendedImageOptions (Vehicle vehicle, string topImagePath)
		{
			// A marker file named like the top icon but ending ".notint" turns on both DoNotTint
			// and DoNotRotate; without it, both are cleared.
			string extendedOptionsPath = topImagePath.Replace (".top.png", ".notint");
			vehicle.DoNotTint = File.Exists (extendedOptionsPath);
			vehicle.DoNotRotate = File.Exists (extendedOptionsPath);
		}
		
		public static string GetSideImagePathFromTopImagePath (string topImagePath)
		{
			string sideImagePath = topImagePath.Replace (".top.png", ".side.png");
			// Icons without a side view reuse the top image path.
			if (!File.Exists (sideImagePath))
			{
				sideImagePath = topImagePath;
			}
			return sideImagePath;
		}
	}
}
