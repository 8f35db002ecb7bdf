/*
 * Event argument carrying the bytes of a received message in a public, reassignable array field.
 */
using System;

namespace Garvelin.ThunderCloud.LiveComms
{
    public class MessageArrivedEventArgs : EventArgs
    {
        public byte[] Data;

        public MessageArrivedEventArgs(byte[] data)
        {
            Data = data;
        }
    }
}
