using System.Collections.Generic;
using System.IO;
using PRITEDEX.Freedom.Settings;
using UIKit;

namespace Garvelin.iOS.UI
{
	/// <summary>
	/// The icon set of the points of interest: image n is Images/Poi3/n.png, loaded once.
	/// </summary>
	public class Poi3ImageManager
	{
		public static readonly Poi3ImageManager Instance = new Poi3ImageManager();

		private readonly Dictionary<int, UIImage> _icons = new Dictionary<int, UIImage>();

		private Poi3ImageManager()
		{
		}

		/// <summary>
		/// The icon of that id, or null when the set has none.
		/// </summary>
		public UIImage GetIconForId(int imageId)
		{
			lock (_icons)
			{
				UIImage icon;
				if (!_icons.TryGetValue(imageId, out icon))
				{
					var file = Path.Combine(SystemSettings.Current.ImageDirectory, "Poi3", imageId + ".png");
					icon = File.Exists(file) ? UIImage.FromFile(file) : null;
					_icons.Add(imageId, icon);
				}
				return icon;
			}
		}
	}
}
