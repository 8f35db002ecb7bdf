namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// The link from one filter to the next in a chain (see IFilter.NextFilter).
    /// </summary>
    public class FilterCombo
    {
    }
}
