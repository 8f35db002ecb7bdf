/*
 * Payload of login and logout events. When they are set, its Timestamp and a non-blank AppName
 * also become the event's time and product.
 */
using System;
using System.Text.Json;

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
