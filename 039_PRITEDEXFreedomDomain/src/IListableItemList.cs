/*
 * A minimal indexed, countable list of listable items that grows through Add.
 */
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{

    public interface IListableItemList
    {
        IListableItem this[int index] { get; }

        int Count { get; }

        void Add(IListableItem item);
    }
}
