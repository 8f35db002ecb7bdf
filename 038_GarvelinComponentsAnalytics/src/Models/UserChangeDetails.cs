/*
 * Payload of user created and deleted events. UserId defaults to an empty string, not null.
 */
using System.Text.Json;

namespace Garvelin.Components.Analytics.Models
{
    public class UserChangeDetails
    {
        public string UserId { get; set; } = string.Empty;
    }
}
