/*
 * Holds a compile-time switch; being const, its value is inlined at each use.
 */
namespace PRITEDEX.Freedom.Settings
{
    public static class FeatureFlags
    {
        public const bool InfiniteLongitudinalScrollingEnabled = false;
    }
}
