/*
 * Gathers the machine's network facts for the system report. It makes a connectivity guess from
 * the local interface list and gives the host name with the addresses DNS resolves it to.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace Garvelin.Common.SystemReporter
{
    public static class NetworkInfo
    {
        /// <summary>
        /// True when a network interface other than loopback or a tunnel is up. Nothing is sent
        /// to find out.
        /// </summary>
        public static bool IsConnectedToTheInternet()
        {
            try
            {
                // GetIsNetworkAvailable is checked first, so the interface list is enumerated only
                // when it returns true.
                return NetworkInterface.GetIsNetworkAvailable() && NetworkInterface.GetAllNetworkInterfaces().Any(n =>
                           n.OperationalStatus == OperationalStatus.Up &&
                           n.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                           n.NetworkInterfaceType != NetworkInterfaceType.Tunnel);
            }
            catch (NetworkInformationException)
            {
                return false;
            }
        }

        public static string GetLocalHostName()
        {
            return Dns.GetHostName();
        }

        public static List<string> GetLocalIPAddressList()
        {
            // Addresses come back in the order DNS returns them, each in its ToString form.
            return Dns.GetHostAddresses(Dns.GetHostName()).Select(a => a.ToString()).ToList();
        }
    }
}
