/*
 * Contract for a service that loads secrets and returns them by name.
 */
namespace Garvelin.Components.Secrets
{
    public interface ISecretsService
    {
        bool IsPrepared { get; }
        void Prepare();
        string GetSecret(string name);
    }
}
