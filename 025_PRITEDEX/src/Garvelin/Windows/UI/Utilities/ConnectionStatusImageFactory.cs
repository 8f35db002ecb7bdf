using System.Drawing;
using Garvelin.Windows.UI.Properties;

namespace Garvelin.Windows.UI.Utilities
{
    /// <summary>
    /// The small images that show whether a user or asset is connected.
    /// </summary>
    public static class ConnectionStatusImageFactory
    {
        /// <summary>
        /// The image of a connection whose state is not known.
        /// </summary>
        public static Image CreateUnknownStatusImage()
        {
            return new Bitmap(Resources.connections_unknow, new Size(12, 12));
        }
    }
}
