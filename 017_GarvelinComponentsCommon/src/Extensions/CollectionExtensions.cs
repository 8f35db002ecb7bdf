/*
 * Delegate-driven helpers for converting, filtering, searching, grouping, deduplicating and
 * reducing collections. Most build and return a new list or dictionary, but
 * CopyCollectionToCollection, CopyCollectionToCollectionDistinct, AddRange and
 * AddRangeIgnoreDuplicates add into a collection the caller owns. For a null argument, the First
 * overloads and Last return an empty list or default(T); the other methods use their arguments
 * directly. Only the single-item First is an extension method, so the rest are called through the
 * class name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;

namespace Garvelin.Components.Common.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Sizes the result to the source count, then hands the per-item conversion to
        /// CopyCollectionToCollection, so output order matches the source's enumeration order.
        /// </summary>
        public static IList<T2> Convert<T1, T2>(
            [NotNull] ICollection<T1> c, [NotNull] TypeConvert<T1, T2> typeConvertor)
        {
            var c2 = new List<T2>(c.Count);
            CopyCollectionToCollection(c, c2, typeConvertor);
            return c2;
        }

        /// <summary>
        /// The filter runs before the converter, so the converter only sees items that pass. The
        /// half-count capacity is only a starting guess, and the list grows if more items pass.
        /// </summary>
        public static IList<T2> Convert<T1, T2>(
            [NotNull] ICollection<T1> c,
            [NotNull] TypeConvert<T1, T2> typeConvertor,
            [NotNull] Function<T1, bool> filter)
        {
            var c2 = new List<T2>(c.Count / 2);

            foreach (var item in c)
            {
                if (filter(item))
                {
                    c2.Add(typeConvertor(item));
                }
            }

            return c2;
        }

        public static void CopyCollectionToCollection<T1, T2>(
            [NotNull] IEnumerable<T1> c1, [NotNull] ICollection<T2> c2, [NotNull] TypeConvert<T1, T2> typeConvertor)
        {
            foreach (var item in c1)
            {
                c2.Add(typeConvertor(item));
            }
        }

        /// <summary>
        /// The Contains check covers items that were already in c2 before the call as well as ones
        /// added here, so converted duplicates of existing entries are skipped. Equality is
        /// whatever c2.Contains uses, and for a list each check scans it fully.
        /// </summary>
        public static void CopyCollectionToCollectionDistinct<T1, T2>(
            [NotNull] IEnumerable<T1> c1, [NotNull] ICollection<T2> c2, [NotNull] TypeConvert<T1, T2> typeConvertor)
        {
            foreach (var item in c1)
            {
                var converted = typeConvertor(item);
                if (!c2.Contains(converted))
                {
                    c2.Add(converted);
                }
            }
        }

        public static void Iterate<T>([NotNull] IEnumerable<T> arg, [NotNull] Procedure<T> p)
        {
            // Snapshots the sequence with ToList first, so p may add to or remove from the source
            // collection without breaking the enumeration.
            foreach (var item in arg.ToList())
            {
                p(item);
            }
        }

        /// <summary>
        /// Returns default(T) for a null or empty sequence, so callers can't tell that case from a
        /// sequence whose first item is default.
        /// </summary>
        public static T First<T>(this IEnumerable<T> arg)
        {
            if (arg != null)
            {
                var e = arg.GetEnumerator();
                if (e.MoveNext())
                {
                    return e.Current;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Always returns a new list, never the input. Example with five items and count 2: i is 0
        /// and then 1 as two items are added, and on the third item i equals 2, so the loop breaks.
        /// A count of zero yields an empty list. A negative count with a non-empty input reaches
        /// the List constructor, which throws for a negative capacity.
        /// </summary>
        public static IList<T> First<T>(ICollection<T> arg, int count)
        {
            if (arg != null)
            {
                if (arg.Count <= count)
                {
                    // if there are less than or equal to what's being asked for, we'll just return them all
                    return new List<T>(arg);
                }

                int i = 0;
                var items = new List<T>(count);
                foreach (var item in arg)
                {
                    if (i++ == count)
                    {
                        break;
                    }
                    items.Add(item);
                }

                return items;
            }
            return new List<T>();
        }

        /// <summary>
        /// Walks the whole sequence keeping the latest item, so it costs one full pass. An empty or
        /// null sequence gives default(T).
        /// </summary>
        public static T Last<T>(IEnumerable<T> arg)
        {
            if (arg != null)
            {
                T last;

                last = default(T);
                foreach (var item in arg)
                {
                    last = item;
                }

                return last;
            }
            return default(T);
        }

        public static T Find<T>(
            [NotNull] IEnumerable<T> collection, [NotNull] Function<T, bool> searchFunction)
        {
            foreach (var item in collection)
            {
                if (searchFunction(item))
                {
                    return item;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Index-based overload of the search; a List&lt;T&gt; or array argument binds here as the
        /// more specific type. The count is read once before the loop, so the list must not change
        /// size while searchFunction runs.
        /// </summary>
        public static T Find<T>(
            [NotNull] IList<T> collection, [NotNull] Function<T, bool> searchFunction)
        {
            var l = collection.Count;
            for (int i = 0; i < l; ++i)
            {
                var item = collection[i];
                if (searchFunction(item))
                {
                    return item;
                }
            }
            return default(T);
        }

        public static List<T> FindAll<T>(
            [NotNull] IEnumerable<T> collection, [NotNull] Function<T, bool> searchFunction)
        {
            var collect = new List<T>();
            foreach (var item in collection)
            {
                if (searchFunction(item))
                {
                    collect.Add(item);
                }
            }
            return collect;
        }

        public static List<T> FindAll<T>(
            [NotNull] IList<T> collection, [NotNull] Function<T, bool> searchFunction)
        {
            var collect = new List<T>();
            var l = collection.Count;
            for (int i = 0; i < l; ++i)
            {
                if (searchFunction(collection[i]))
                {
                    collect.Add(collection[i]);
                }
            }
            return collect;
        }

        /// <summary>
        /// Folds the sequence with comparer, seeded by its first item. Because the loop starts
        /// again at that first item, comparer is called once with the same item on both sides.
        /// Example with (a, b) =&gt; a &gt; b ? a : b over 4, 9, 2: 4 vs 4 gives 4, then 9, then 9.
        /// The sequence is enumerated twice, and an empty one returns default(T) without calling
        /// comparer.
        /// </summary>
        public static T Compare<T>([NotNull] IEnumerable<T> list, [NotNull] Function<T, T, T> comparer)
        {
            var first = First(list);
            foreach (var item in list)
            {
                first = comparer(first, item);
            }
            return first;
        }

        public static bool ContainsMatch<T>([NotNull] IEnumerable<T> list, [NotNull] Function<T, bool> search)
        {
            foreach (var item in list)
            {
                if (search(item))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reverses the items in the given collection to an array.
        /// <param name="arg">input collection</param>
        /// </summary>
        [NotNull]
        public static T[] Reverse<T>([NotNull] ICollection<T> arg)
        {
            // Fills the array from its last slot backwards: for a, b, c, index starts at 3, so a
            // lands in slot 2, b in slot 1 and c in slot 0.
            var arr = new T[arg.Count];
            int index = arr.Length;
            foreach (var item in arg)
            {
                arr[--index] = item;
            }
            return arr;
        }

        [NotNull]
        public static List<T> Combine<T>([NotNull] ICollection<T> arg0, [NotNull] ICollection<T> arg1)
        {
            var result = new List<T>(arg0.Count + arg1.Count);
            result.AddRange(arg0);
            result.AddRange(arg1);
            return result;
        }

        [NotNull]
        public static List<T> CombineAll<T>(params ICollection<T>[] args)
        {
            // Totals every collection's count first, so the result list is allocated once at its
            // final size.
            var count = 0;

            for (var i = 0; i < args.Length; i++)
            {
                count += args[i].Count;
            }

            var result = new List<T>(count);
            for (var i = 0; i < args.Length; i++)
            {
                result.AddRange(args[i]);
            }

            return result;
        }

        [NotNull]
        public static List<T> CombineAll<T>(params IEnumerable<T>[] args)
        {
            // Capacity here is the number of sequences, not items, because plain sequences expose
            // no count; the list grows as AddRange appends.
            var result = new List<T>(args.Length);
            for (var i = 0; i < args.Length; i++)
            {
                result.AddRange(args[i]);
            }

            return result;
        }

        /// <summary>
        /// The T1 : T constraint lets items of a derived type be added to a collection of the base
        /// type.
        /// </summary>
        public static void AddRange<T, T1>([NotNull] ICollection<T> addTo, [NotNull] IEnumerable<T1> listToAdd)
            where T1 : T
        {
            var enumerator = listToAdd.GetEnumerator();
            while (enumerator.MoveNext())
            {
                addTo.Add(enumerator.Current);
            }
        }

        public static void AddRangeIgnoreDuplicates<T, T1>([NotNull] ICollection<T> addTo, [NotNull] ICollection<T1> listToAdd)
            where T1 : T
        {
            var enumerator = listToAdd.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var item = enumerator.Current;
                if (!addTo.Contains(item))
                {
                    addTo.Add(item);
                }
            }
        }

        [NotNull]
        public static IDictionary<K, IList<T>> Group<K, T>([NotNull] IEnumerable<T> items, [NotNull] Function<T, K> getgroup)
        {
            // Items keep their original relative order inside each group. A null key from getgroup
            // makes the dictionary throw.
            var dict = new Dictionary<K, IList<T>>();
            foreach (var item in items)
            {
                var key = getgroup(item);
                if (!dict.ContainsKey(key))
                {
                    dict.Add(key, new List<T>());
                }
                dict[key].Add(item);
            }
            return dict;
        }

        [NotNull]
        public static IList<T> Distinct<T>([NotNull] ICollection<T> items)
        {
            // Keeps the first occurrence of each item by default equality, checking it against the
            // whole result list, so the cost grows with the square of the item count.
            var list = new List<T>();
            foreach (var item in items)
            {
                if (!list.Contains(item))
                {
                    list.Add(item);
                }
            }
            return list;
        }

        [NotNull]
        public static IList<T> Distinct<T>([NotNull] ICollection<T> items, Function<T, T, bool> comparer)
        {
            var list = new List<T>();

            foreach (var item in items)
            {
                var found = false;

                foreach (var v in list)
                {
                    // Called as comparer(candidate, kept item). The candidate is dropped as soon
                    // as any item already kept matches.
                    if (comparer(item, v))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    list.Add(item);
                }
            }

            return list;
        }

        [NotNull]
        public static IDictionary<TKey, TVal> CreateDictionary<TKey, TVal>(
            [NotNull] IEnumerable<TVal> items, [NotNull] TypeConvert<TVal, TKey> keyGenerator)
        {
            var initial = new Dictionary<TKey, TVal>();
            foreach (var item in items)
            {
                // Dictionary.Add throws ArgumentException when two items generate the same key;
                // CreateDictionaryIgnoreDuplicates keeps the first item instead.
                initial.Add(keyGenerator(item), item);
            }
            return initial;
        }

        [NotNull]
        public static IDictionary<TKey, TVal> CreateDictionaryIgnoreDuplicates<TKey, TVal>(
            [NotNull] IEnumerable<TVal> items, [NotNull] TypeConvert<TVal, TKey> keyGenerator)
        {
            var initial = new Dictionary<TKey, TVal>();
            foreach (var item in items)
            {
                var key = keyGenerator(item);
                if (!initial.ContainsKey(key))
                {
                    initial.Add(key, item);
                }
            }
            return initial;
        }

        /// <summary>
        /// Each step calls getlargest(current item, best so far) and keeps what it returns. Example
        /// with (a, b) =&gt; a &gt; b ? a : b over 3, 7, 5: largest starts at 3, becomes 7, then
        /// stays 7. A single item is returned without calling the delegate, and an empty list gives
        /// default(TC).
        /// </summary>
        public static TC Max<TC>(IList<TC> collection, Function<TC, TC, TC> getlargest)
        {
            if (collection.Count > 1)
            {
                var largest = collection[0];
                for (var i = 1; i < collection.Count; i++)
                {
                    largest = getlargest(collection[i], largest);
                }

                return largest;
            }

            if (collection.Count == 1)
            {
                return collection[0];
            }

            return default(TC);
        }

        /// <summary>
        /// Mirrors Max: getsmallest receives the current item first and the smallest so far second.
        /// </summary>
        public static TC Min<TC>(IList<TC> collection, Function<TC, TC, TC> getsmallest)
        {
            if (collection.Count > 1)
            {
                var smallest = collection[0];
                for (var i = 1; i < collection.Count; i++)
                {
                    smallest = getsmallest(collection[i], smallest);
                }

                return smallest;
            }

            if (collection.Count == 1)
            {
                return collection[0];
            }

            return default(TC);
        }

        public static IList<TOut> Flatten<TIn, TOut>(
            ICollection<ICollection<TIn>> items, Function<TIn, TOut> getValue)
        {
            // A capacity of twice the outer count is only an initial estimate. Items are appended
            // one inner collection at a time, in enumeration order.
            var list = new List<TOut>(items.Count * 2);
            foreach (var innerItems in items)
            {
                foreach (var item in innerItems)
                {
                    list.Add(getValue(item));
                }
            }

            return list;
        }
    }
}
