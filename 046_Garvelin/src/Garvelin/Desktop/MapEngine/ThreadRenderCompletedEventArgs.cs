/*
 * Event arguments carrying one ImageLocation, set at construction and exposed as a read-only
 * field.
 */
using System;

namespace Garvelin.Desktop.MapEngine
{

    public class ThreadRenderCompletedEventArgs : EventArgs
    {
        public readonly ImageLocation ImageLocation;

        public ThreadRenderCompletedEventArgs(ImageLocation imageLocation) {
            ImageLocation = imageLocation;
        }
    }
}
