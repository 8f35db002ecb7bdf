/*
 * A product identified by an integer id, with a name.
 */
namespace PRITEDEX.Freedom.Domain
{
    public interface IProduct
    {
        int Id { get; }
        string Name { get; }
        }
}
