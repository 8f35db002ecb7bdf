/*
 * Names five dispatch priority values, numbered 0 to 4 in declaration order.
 */
namespace Garvelin.Threading
{
    public enum PlatformDispatchPriority
    {
        Low = 0,
        Default = 1,
        High = 2,
        Background = 3,
        LocalDB = 4,
    }
}
