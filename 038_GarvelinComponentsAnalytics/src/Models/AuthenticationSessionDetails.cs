/*
 * Login and logout payload. AnalyticsClient also lifts Timestamp into the envelope and uses a
 * non-blank AppName as its product.
 */
using System;

namespace Garvelin.Components.Analytics.Models
{
    public class AuthenticationSessionDetails
    {
        public string Id { get; set; }

        public string AppName { get; set; }

        public string AppVersion { get; set; }

        public DateTimeOffset? Timestamp { get; set; }
    }
}
