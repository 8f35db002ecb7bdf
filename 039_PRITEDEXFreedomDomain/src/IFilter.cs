/*
 * A column filter with a type and an untyped value, chained onward through NextFilter.
 */
namespace PRITEDEX.Freedom.Domain
{

    public interface IFilter
    {
        string Name { get; }
        string ColumnName { get; }

        FilterType Type { get; set; }

        object Value { get; set; }

        FilterCombo NextFilter { get; set; }
        bool IsList { get; }
    }
}
