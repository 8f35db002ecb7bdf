/*
 * Describes how a user signs in: whether to go straight to the identity provider, the tenant and
 * app ids that route needs, and the username it was looked up for. HasValue separates a real mode
 * from an empty one. Value equality lets callers detect a changed mode, and IsValid checks that a
 * direct mode carries both ids.
 */
namespace Garvelin.Components.Authentication.Models
{
    public class LoginMode
    {
        public LoginMode(bool directToIdentityProvider, string tenantId = "", string appId = "")
        {
            DirectToIdentityProvider = directToIdentityProvider;
            TenantId = tenantId;
            AppId = appId;
            HasValue = true;
        }

        /// <summary>
        /// Leaves HasValue false and every string null, so it is not equal to new LoginMode(false),
        /// whose HasValue is true and whose ids are empty strings.
        /// </summary>
        public LoginMode() {}

        public bool HasValue { get; set; }
        public bool DirectToIdentityProvider { get; set; }
        public string? Username { get; set; }
        public string? TenantId { get; set; }
        public string? AppId { get; set; }

        public override bool Equals(object? obj)
        {
            var other = obj as LoginMode;
            if (other == null)
            {
                return false;
            }

            // Strings compare ordinally and case-sensitively, so a null id and an empty id are
            // unequal.
            return HasValue.Equals(other.HasValue) &&
                   DirectToIdentityProvider.Equals(other.DirectToIdentityProvider) &&
                   Username == other.Username &&
                   TenantId == other.TenantId &&
                   AppId == other.AppId;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + HasValue.GetHashCode();
            hash = hash * 23 + DirectToIdentityProvider.GetHashCode();
            hash = hash * 23 + (Username != null ? Username.GetHashCode() : 0);
            hash = hash * 23 + (TenantId != null ? TenantId.GetHashCode() : 0);
            hash = hash * 23 + (AppId != null ? AppId.GetHashCode() : 0);
            return hash;
        }

        public override string ToString()
        {
            return $"HasValue={HasValue} Direct To IDP={DirectToIdentityProvider} Username={Username} IDs={TenantId} and {AppId}";
        }

        /// <summary>
        /// Unlike the constructor, this carries Username across and keeps HasValue exactly as it
        /// is.
        /// </summary>
        public LoginMode Copy()
        {
            return new LoginMode
            {
                HasValue = HasValue,
                DirectToIdentityProvider = DirectToIdentityProvider,
                Username = Username,
                TenantId = TenantId,
                AppId = AppId
            };
        }
    }

    public static class LoginModeExtensions
    {
        public static bool IsValid(this LoginMode loginMode)
        {
            if (loginMode == null)
            {
                return false;
            }

            if (!loginMode.HasValue)
            {
                return false;
            }

            // Only a direct mode needs ids: LoginMode(true, "t", " ") is invalid, while
            // LoginMode(false) is valid with empty ids.
            if (loginMode.DirectToIdentityProvider)
            {
                return !string.IsNullOrWhiteSpace(loginMode.TenantId) &&
                       !string.IsNullOrWhiteSpace(loginMode.AppId);
            }

            return true;
        }
    }
}
