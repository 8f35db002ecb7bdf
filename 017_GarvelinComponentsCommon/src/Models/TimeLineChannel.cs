/*
 * Mutable record of a channel name, its last update time and an operation id, with no behaviour of
 * its own.
 */
using System;

namespace Garvelin.Components.Common.Models
{
    public class TimeLineChannel
    {
        public string ChannelName { get; set; }
        public DateTime LastUpdate { get; set; }
        public int OperationId { get; set; }
    }
}
