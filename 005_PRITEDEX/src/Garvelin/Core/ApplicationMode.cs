/*
 * Holds the product choice that settings code branches on.
 */
using Garvelin.iOS.Settings;

namespace Garvelin.Core
{
    public static class ApplicationMode
    {

        public static Product Product { get; set; }
    }
}
