/*
 * Body of one analytics event. Details holds the payload's JSON, already serialized, as a plain
 * string.
 */
using System;
using System.Text.Json;

namespace Garvelin.Components.Analytics.Clients
{
    public class CreateEventRequest
    {
        public DateTimeOffset Timestamp { get; set; }

        public string Origin { get; set; }

        public string Product { get; set; }

        public string Type { get; set; }

        public string Details { get; set; }
    }
}
