/*
 * Read-only details of an installed application, all held as strings, including InstallDate, which
 * is not a date type.
 */
namespace PRITEDEX.Freedom.Domain
{

    public interface IInstalledApplication
    {
        string InstallSource { get; }
        string InstallLocation { get; }
        string DisplayName { get; }
        string Publisher { get; }
        string DisplayIcon { get; }
        string UninstallString { get; }
        string DisplayVersion { get; }
        string InstallDate { get; }
    }

}
