/*
 * Immutable outcome of manifest generation: a status plus an error message that defaults to empty.
 */
namespace Garvelin.ThunderCloud.Storage;

public class ManifestResult
{
    public ManifestStatus Status { get; private set; }
    public string Error { get; private set; }

    public ManifestResult(ManifestStatus status, string error = "")
    {
        Status = status;
        Error = error;
    }
}
