/*
 * A read-only pair of a string key and an untyped object value.
 */
namespace PRITEDEX.Freedom.Domain
{
    public interface IKeyValuePair
    {
        string Key { get; }
        object Value { get; }
    }
}
