/*
 * Carries to RenderComplete handlers the buffer that BackgroundImageRenderer has just painted and
 * made active.
 */
using System;

namespace Garvelin.Desktop.MapEngine.NewEngine
{

    public class ImageRenderCompletedEventArgs : EventArgs
    {
        public readonly ImagePosition ImageLocation;

        public ImageRenderCompletedEventArgs(ImagePosition imageLocation) {
            ImageLocation = imageLocation;
        }
    }
}
