/*
 * Where a launched task runs; CallerThread is 0, the enum default.
 */
namespace Garvelin.Components.Common
{
    public enum TaskLaunchOption
    {
        CallerThread,
        Background,
        MainThread
    }
}
