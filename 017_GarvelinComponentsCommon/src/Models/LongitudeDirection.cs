namespace Garvelin.Components.Common.Models
{
    /// <summary>
    /// Longitude Direction East, West
    /// </summary>
    public enum LongitudeDirection
    {
        /// <summary>
        /// None means no east or west hemisphere is set.
        /// </summary>
        East,
        West,
        None
    }
}
