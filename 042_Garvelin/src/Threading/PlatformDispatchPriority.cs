namespace Garvelin.Threading
{
    public enum PlatformDispatchPriority
    {
        Low = 0,
        Default = 1,
        High = 2,
    }
}
