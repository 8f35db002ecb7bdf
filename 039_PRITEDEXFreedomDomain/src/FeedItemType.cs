namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// The kind of product an update feed entry carries.
    /// </summary>
    public enum FeedItemType
    {
    }
}
