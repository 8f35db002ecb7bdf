using System.Drawing;
using System.Globalization;
using System.Resources;

namespace Garvelin.Windows.UI.UserControls
{
    /// <summary>
    /// The images the compass and the range slider are drawn with, from the resources
    /// UserControlResources.resx.
    /// </summary>
    internal static class UserControlResources
    {
        private static ResourceManager _resourceManager;

        private static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                    _resourceManager = new ResourceManager("Garvelin.Windows.UI.UserControls.UserControlResources", typeof(UserControlResources).Assembly);

                return _resourceManager;
            }
        }

        private static Bitmap GetBitmap(string name)
        {
            return (Bitmap)ResourceManager.GetObject(name, CultureInfo.CurrentUICulture);
        }

        internal static Bitmap Compass_Background { get { return GetBitmap("Compass_Background"); } }

        internal static Bitmap Compass_Pointer { get { return GetBitmap("Compass_Pointer"); } }

        internal static Bitmap TrackBarMaxMinBackground { get { return GetBitmap("TrackBarMaxMinBackground"); } }

        internal static Bitmap TrackBarMaxMinBar { get { return GetBitmap("TrackBarMaxMinBar"); } }

        internal static Bitmap TrackBarMaxMinBarButton { get { return GetBitmap("TrackBarMaxMinBarButton"); } }
    }
}
