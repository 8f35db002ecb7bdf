namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// How a filter compares its column with its value.
    /// </summary>
    public enum FilterType
    {
    }
}
