/*
 * Non-generic counting and indexing that take the ICollection or IList shortcut when available and
 * otherwise enumerate, plus HashSet conversion and fixed-size chunking.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Garvelin.Components.Common.Extensions
{
    public static class EnumerableExtensions
    {
        public static int Count(this IEnumerable enumerable)
        {
            var collection = enumerable as ICollection;
            if (collection != null)
            {
                return collection.Count;
            }

            // Without ICollection, counting takes a full pass over the sequence.
            var enumerator = enumerable.GetEnumerator();
            int count = 0;
            while (enumerator.MoveNext())
            {
                count++;
            }
            
            return count;

        }
        public static object ItemAt(this IEnumerable enumerable, int index)
        {
            var list = enumerable as IList;
            if (list != null)
            {
                return list[index];
            }

            var enumerator = enumerable.GetEnumerator();
            // Moves index + 1 times, so Current is the item at that zero-based position; for index
            // 2 that is three moves, ending on the third item.
            for(int i = 0; i <= index; ++i)
            {
                enumerator.MoveNext();
            }

            return enumerator.Current;
        }

        public static HashSet<T> ToHashSet<T>(
            this IEnumerable<T> enumerable,
            IEqualityComparer<T> comparer = null)
        {
            return new HashSet<T>(enumerable, comparer);
        }

        public static List<List<TItem>> ToSliceList<TItem>(this IEnumerable<TItem> source, int chunkSize)
        {
            if (source == null)
            {
                return null;
            }

            // Each item is numbered and grouped by index / chunkSize, so five items with chunkSize
            // 2 give chunks [0,1], [2,3] and [4]. A chunkSize of zero throws DivideByZeroException
            // when the query runs.
            return source
                .Select((item, index) => new {Item = item, Index = index})
                .GroupBy(obj => obj.Index / chunkSize)
                .Select(group => group.Select(obj => obj.Item).ToList())
                .ToList();
        }

        public static bool TryToSliceList<TItem>(
            this IEnumerable<TItem> source,
            int chunkSize,
            out List<List<TItem>> chunks)
        {
            chunks = null;

            // Any exception from slicing returns false with chunks left null. A null source still
            // returns true, with chunks null.
            try
            {
                chunks = source.ToSliceList(chunkSize);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
