/*
 * Payload of app.closed. Its Timestamp stays inside Details, because SendAppClosed uses the send
 * time for the envelope.
 */
using System;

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
