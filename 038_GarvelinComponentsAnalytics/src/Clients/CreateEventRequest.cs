/*
 * Envelope posted for each analytics event. Details holds the event payload already serialized to
 * a JSON string.
 */
using System;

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
