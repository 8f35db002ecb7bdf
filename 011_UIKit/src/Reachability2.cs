/*
 * Tracks whether any network interface other than loopback or tunnel is up, and reports changes
 * through ReachabilityUpdated. The single lazily created instance scans interfaces once when
 * constructed, then a Windows Forms timer waits three seconds before announcing that state and
 * subscribing to system availability changes. Each later change overwrites the flag and raises the
 * event again, mapping available to Wifi and otherwise to NotReachable.
 */
using System;
using System.Net.NetworkInformation;
using System.Windows.Forms;

public class Reachability2
{
    private static Reachability2 _instance;

    public event EventHandler<ReachabilityEventArgs> ReachabilityUpdated;

    private bool _networkIsAvailable = false;
    private Timer _initialTimer = new Timer();

    public bool IsReachable
    {
        get { return _networkIsAvailable; }
    }

    public static Reachability2 Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new Reachability2();
            }
            return _instance;
        }
    }

    private Reachability2()
    {
        foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
        {
            // One matching interface is enough to set the flag; if none match, it keeps its false
            // default.
            if (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback
                && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Tunnel
                && networkInterface.OperationalStatus == OperationalStatus.Up)
            {
                _networkIsAvailable = true;
            }
        }

        _initialTimer.Interval = 3000;
        _initialTimer.Tick += _initialTimer_Tick;
        _initialTimer.Start();
    }

    private void _initialTimer_Tick(object sender, EventArgs e)
    {
        // Stopping first makes this handler run once, so the subscription below is never added
        // twice.
        _initialTimer.Stop();
        NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;

        ReachabilityEventArgs eventArgs = new ReachabilityEventArgs(_networkIsAvailable ? ReachabilityStatus.Wifi : ReachabilityStatus.NotReachable);
        if (ReachabilityUpdated != null)
            ReachabilityUpdated(this, eventArgs);
    }

    private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
    {
        // System availability changes that happen before the first tick are not seen.
        _networkIsAvailable = e.IsAvailable;

        ReachabilityEventArgs eventArgs = new ReachabilityEventArgs(e.IsAvailable ? ReachabilityStatus.Wifi : ReachabilityStatus.NotReachable);
        if (ReachabilityUpdated != null)
            ReachabilityUpdated(this, eventArgs);

        Console.Write("Network availability: ");
        Console.WriteLine(_networkIsAvailable);
    }

    /// <summary>
    /// Test network status
    /// </summary>
    public bool IsInternetAvailable(bool include3G = true)
    {
        return _networkIsAvailable;
    }
}
