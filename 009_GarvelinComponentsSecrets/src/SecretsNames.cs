/*
 * Constant key names to pass to GetSecret; each must match a key in the secrets response.
 */
namespace Garvelin.Components.Secrets
{
    public static class SecretsNames
    {
        public const string W3W = "W3W_ApiKey";
        public const string Google = "GMaps_ApiKey";
        public const string Aes = "AES_EncryptionKey";
    }
}
