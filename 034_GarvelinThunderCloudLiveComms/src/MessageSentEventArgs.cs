/*
 * Carries the byte count of a completed send to MessageSent handlers.
 */
using System;

namespace Garvelin.ThunderCloud.LiveComms
{
    public class MessageSentEventArgs : EventArgs
    {
        public int BytesSent { get; set; }

        public MessageSentEventArgs(int bytesSent)
        {
            BytesSent = bytesSent;
        }
    }
}
