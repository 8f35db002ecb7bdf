/*
 * Reports connectivity through two properties that both return true without querying any network
 * state.
 */
using System.Net.NetworkInformation;

namespace Garvelin.Common
{
    public static class InternetConnectionStatus
    {
        public static bool HasInternetConnection
        {
            get { return true; }
        }

        public static bool HasWiFiConnection
        {
            get { return true; }
        }
    }
}
