namespace Garvelin.Components.ThunderCloud.Client
{
    /// <summary>
    /// Members carry explicit values, so renumbering or reordering them would change what stored or
    /// serialized numbers mean; new states should take a new value.
    /// </summary>
    public enum FeedInstallStatus
    {
        /// <summary>
        /// This app is not installed on any devices in the site.
        /// </summary>
        NotInstalled = 0,
        /// <summary>
        /// This ap is fully installed on all devices in the site.
        /// </summary>
        Installed = 1,
        /// <summary>
        /// This app is installed on some but not all devices in the site.
        /// </summary>
        Partial = 2,
        /// <summary>
        /// This app is installed but on one or more devices is an older version than the feed state currently.
        /// </summary>
        OutOfDate = 3
    }
}
