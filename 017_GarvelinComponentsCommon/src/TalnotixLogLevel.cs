/*
 * Log severities with implicit values, Debug (0) up to Error (3).
 */
namespace Garvelin.Components.Common
{
    public enum TalnotixLogLevel
    {
        Debug,
        Info,
        Warn,
        Error
    }
}
