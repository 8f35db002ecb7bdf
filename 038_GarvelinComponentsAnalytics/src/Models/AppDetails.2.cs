/*
 * Payload of the app.closed event, serialized with camel-case names into the event's Details
 * string.
 */
using System;
using System.Text.Json;

namespace Garvelin.Components.Analytics.Models
{
    public class AppDetails
    {
        public string Id { get; set; }

        public string AppName { get; set; }

        public string AppVersion { get; set; }

        public DateTimeOffset? Timestamp { get; set; }
    }
}
