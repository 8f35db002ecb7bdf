using System;
using CoreGraphics;
using UIKit;

namespace Garvelin.iOS.Common.Helpers
{
    /// <summary>
    /// Draws into a new bitmap of the given size and returns it as an image.
    /// </summary>
    public static class ImageRenderer
    {
        public static UIImage CreateImage(Action<CGContext> draw, CGSize size)
        {
            UIGraphics.BeginImageContext(size);
            try
            {
                draw(UIGraphics.GetCurrentContext());
                return UIGraphics.GetImageFromCurrentImageContext();
            }
            finally
            {
                UIGraphics.EndImageContext();
            }
        }
    }
}
