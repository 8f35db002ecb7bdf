namespace Garvelin.Components.Common
{
    /// <summary>
    /// Globalization switches of the runtime the program runs on.
    /// </summary>
    public static class GlobalizationUtilities
    {
        /// <summary>
        /// Hybrid globalization is a mode of the mobile .NET runtimes; the .NET Framework always
        /// uses its own culture data, so it is never on here.
        /// </summary>
        public static bool IsHybridGlobalizationEnabled()
        {
            return false;
        }
    }
}
