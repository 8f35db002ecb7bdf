// Stand-in for the KMLib library (not served by NuGet): the KML object model that part 026 reads.
namespace KMLib
{
    /// <summary>When a link is fetched again (the KML refreshMode values).</summary>
    public enum RefreshMode
    {
        onChange,
        onInterval,
        onExpire
    }
}
