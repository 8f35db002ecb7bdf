/*
 * Holds a login mode: whether it is set, whether login goes directly to the identity provider, and
 * the username, tenant id and app id. Value equality over all five fields, a matching hash code
 * and a field-by-field Copy let storage detect unchanged modes and cache them without sharing
 * instances.
 */
using System.Text.Json.Serialization;


namespace Garvelin.Components.Authentication.Models
{
    public class LoginMode
    {
        /// <summary>
        /// This constructor marks the mode as set, and Username stays null.
        /// </summary>
        public LoginMode(bool directToIdentityProvider, string tenantId = "", string appId = "")
        {
            DirectToIdentityProvider = directToIdentityProvider;
            TenantId = tenantId;
            AppId = appId;
            HasValue = true;
        }

        /// <summary>
        /// Leaves HasValue false and all strings null. System.Text.Json uses this public
        /// parameterless constructor when LoginModeService deserializes a login route response.
        /// </summary>
        public LoginMode()
        {
            
        }

        public bool HasValue { get; set; }
        /// <summary>
        /// During JSON deserialization, the server's isLinkedToIdentityProvider field binds to this
        /// property.
        /// </summary>
        [JsonPropertyName("isLinkedToIdentityProvider")]
        public bool DirectToIdentityProvider { get; set; }
        public string Username { get; set; }
        public string TenantId { get; set; }
        public string AppId { get; set; }

        public override bool Equals(object obj)
        {
            if (obj is not LoginMode objAsLoginMode)
            {
                return false;
            }
            else
            {
                // Strings are compared ordinally and case-sensitively here, unlike the
                // case-insensitive username match in LoginModeService.GetLoginMode.
                return HasValue == objAsLoginMode.HasValue &&
                       DirectToIdentityProvider == objAsLoginMode.DirectToIdentityProvider &&
                       Username == objAsLoginMode.Username &&
                       TenantId == objAsLoginMode.TenantId &&
                       AppId == objAsLoginMode.AppId;
            }
        }
        public override int GetHashCode()
        {
            unchecked
            {
                // Folds each field into the hash in the same order with the 17 and 23 multipliers,
                // and unchecked lets the arithmetic wrap instead of throwing on overflow. A null
                // string adds 0, which is consistent with Equals treating two nulls as equal.
                int hash = 17;
                hash = hash * 23 + HasValue.GetHashCode();
                hash = hash * 23 + DirectToIdentityProvider.GetHashCode();
                hash = hash * 23 + (Username != null ? Username.GetHashCode() : 0);
                hash = hash * 23 + (TenantId != null ? TenantId.GetHashCode() : 0);
                hash = hash * 23 + (AppId != null ? AppId.GetHashCode() : 0);
                return hash;
            }
        }

        public override string ToString()
        {
            return $"HasValue={HasValue} Direct To IDP={DirectToIdentityProvider} Username={Username} IDs={TenantId} and {AppId}";
        }

        /// <summary>
        /// Strings are immutable, so copying the references gives a fully independent LoginMode.
        /// </summary>
        public LoginMode Copy()
        {
            return new LoginMode
            {
                HasValue = HasValue,
                DirectToIdentityProvider = DirectToIdentityProvider,
                Username = Username,
                TenantId = TenantId,
                AppId = AppId,
            };
        }
    }
}
