/*
 * Contract for producing cached items for a single key or a list of keys.
 */
using PRITEDEX.Freedom.Domain;
using System.Collections.Generic;

namespace PRITEDEX.Freedom.Service
{
    public interface ICacheMemberService<K, T>
    {
        ICachedItem<K, T> GenerateItem(K key);

        IList<ICachedItem<K, T>> GenerateItems(IList<K> key);
    }
}
