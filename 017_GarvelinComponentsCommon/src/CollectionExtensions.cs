using System;
using System.Collections.Generic;
using System.Linq;

namespace Garvelin.Components.Common
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Convert a collection of one type to another.
        /// Silverlight 3 compatible.
        /// </summary>
        /// <param name="c">Source items.</param>
        /// <param name="typeConvertor">Function that converts one type to another.</param>
        /// <typeparam name="T1">Type to convert from.</typeparam>
        /// <typeparam name="T2">Type to convert to.</typeparam>
        /// <returns>Source items converted to type T2.</returns>
        public static IList<T2> Convert<T1, T2>([NotNull] this ICollection<T1> c, [NotNull] TypeConvert<T1, T2> typeConvertor)
        {
            // Capacity is the source count, since every item is converted.
            var l = new List<T2>(c.Count);

            CopyCollectionToCollection(c, l, typeConvertor);

            return l;
        }


        /// <summary>
        /// Convert a collection of one type to another with an initial filter.
        /// Silverlight 3 compatible.
        /// </summary>
        /// <param name="c">Source items.</param>
        /// <param name="typeConvertor">Function that converts one type to another.</param>
        /// <param name="filter">Function that filters type T1 items in the source collection.
        /// If filter evaluates to true then the T1 entry is added to the returned collection.</param>
        /// <typeparam name="T1">Type to convert from.</typeparam>
        /// <typeparam name="T2">Type to convert to.</typeparam>
        /// <returns>Source items converted to type T2, that are in the original source collection.</returns>
        public static IList<T2> Convert<T1, T2>([NotNull] this ICollection<T1> c, [NotNull] TypeConvert<T1, T2> typeConvertor, [NotNull] Function<T1, bool> filter)
        {
            // Half the source count is only a starting capacity; the list grows if more items
            // pass.
            var l = new List<T2>(c.Count / 2);

            foreach (var item in c)
            {
                // The filter runs before conversion, so typeConvertor is never called for rejected
                // items.
                if (filter(item))
                {
                    l.Add(typeConvertor(item));
                }
            }

            return l;
        }


        /// <summary>
        /// Copies one generic collection to another.
        /// Silverlight 3 compatible.
        /// </summary>
        /// <param name="c1">Collection containg items to copy to collection c2.</param>
        /// <param name="c2">Collection to add values to.</param>
        /// <param name="typeConvertor">Function that converts one type to another.</param>
        public static void CopyCollectionToCollection<T1, T2>([NotNull] this IEnumerable<T1> c1, [NotNull] ICollection<T2> c2, [NotNull] TypeConvert<T1, T2> typeConvertor)
        {
            // Appends to c2 without clearing it, so existing items stay ahead of the new ones.
            foreach (var item in c1)
            {
                c2.Add(typeConvertor(item));
            }
        }

        /// <summary>
        /// Skips a converted item when c2 already contains it by c2's own Contains. This includes
        /// items added earlier in this loop, so duplicates within c1 are dropped too.
        /// </summary>
        public static void CopyCollectionToCollectionDistinct<T1, T2>([NotNull] this IEnumerable<T1> c1, [NotNull] ICollection<T2> c2, [NotNull] TypeConvert<T1, T2> typeConvertor)
        {
            foreach (var item in c1)
            {
                var converted = typeConvertor(item);
                if (c2.Contains(converted))
                {
                    continue;
                }
                c2.Add(converted);
            }
        }


        /// <summary>
        /// Iterates the elements of a generic collection, performing a procedure for each individual element.
        /// Silverlight 3 compatible.
        /// </summary>
        /// <param name="arg">A generic collection.</param>
        /// <param name="p">A procedure to perform for each element in <paramref name="arg"/>.</param>
        /// <typeparam name="T">Type of collection element.</typeparam>
        public static void Iterate<T>([NotNull] this IEnumerable<T> arg, [NotNull] Procedure<T> p)
        {
            // ToList will create a temporary copy of the list to use as we
            // modify the original.
            foreach (var x in arg.ToList())
            {
                p(x);
            }
        }


        /// <summary>
        /// Fetches the first entry in a generic collection or returns default value.
        /// Silverlight 3 compatible.
        /// </summary>
        /// <param name="arg">Collection to fetch first in.</param>
        /// <typeparam name="T">Collection type.</typeparam>
        /// <returns>First element of type T, or null if the collection is null or has no elements.</returns>
        public static T First<T>(IEnumerable<T> arg)
        {
            if (arg != null)
            {
                var e = arg.GetEnumerator();

                if (e.MoveNext())
                {
                    return e.Current;
                }
            }

            // An empty sequence and a first element equal to default(T) give the same result, so
            // null, zero or false cannot be told apart from no element.
            return default(T);
        }

        /// <summary>
        /// Fetches up to a certain number entities of the first part of the collection or less if the collection is smaller.
        /// </summary>
        /// <param name="arg">Collection to fetch first in.</param>
        /// <param name="count">Maximum elemenet, that are returned, unless the collectione contains less elements.</param>
        /// <typeparam name="T">Collection type.</typeparam>
        /// <returns>First count-elements in the collection; less if the collection is smaller. Returned in the same order as in the provided collection.</returns>
        public static IList<T> First<T>(ICollection<T> arg, int count)
        {
            // Always returns a new list, never the input itself. A null collection gives an empty
            // list.
            if (arg != null)
            {
                // Example: 5 items with count 3 returns the first 3; 2 items with count 3 returns
                // both.
                if (arg.Count <= count)
                {
                    // Don't need to do any filtering.
                    return new List<T>(arg);
                }
                else
                {
                    var idx = 0;
                    var items = new List<T>(count);
                    foreach (var item in arg)
                    {
                        // The check runs before adding, so exactly count items are copied and the
                        // loop stops at index count.
                        if (idx++ == count)
                            break;
                        items.Add(item);
                    }
                    return items;
                }
            }
            else
            {
                return new List<T>();
            }
        }




        /// <summary>
        /// Fetches the last entry in a generic collection.
        /// Silverlight 3 compatible.
        /// </summary>
        /// <remarks>
        /// No speed increase has been acheived by implementing last this way
        /// but maintsainability of the code is improved as it is no longer dependent on
        /// the bolt-on LINQ library.
        /// </remarks>
        /// <param name="arg">Collection to fetch last in.</param>
        /// <typeparam name="T">Collection type.</typeparam>
        /// <returns>Last element of type T, or null if the collection is null or has no elements.</returns>
        public static T Last<T>(IEnumerable<T> arg)
        {
            // Walks the whole sequence to reach the end, even when it is an indexed list.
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
            else
            {
                return default(T);
            }
        }


        /// <summary>
        /// Searches a collection for elements that match a certain condition.
        /// Silverlight 3 compatible.
        /// </summary>
        /// <param name="collection">Collection to fetch matching values from.</param>
        /// <param name="searchFunction">The function containing the search criteria.</param>
        /// <typeparam name="T">Element type.</typeparam>
        /// <returns>First of current look.</returns>
        public static T Find<T>([NotNull] this IEnumerable<T> collection, [NotNull] Function<T, bool> searchFunction)
        {
            // Stops at the first match. With no match default(T) is returned, which cannot be told
            // apart from a matching default value.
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
        /// Searches a collection for elements that match a certain condition.
        /// Silverlight 3 compatible.
        /// </summary>
        /// <param name="collection">Collection to fetch matching values from.</param>
        /// <param name="searchFunction">The function containing the search criteria.</param>
        /// <typeparam name="T">Element type.</typeparam>
        /// <returns>First of current look.</returns>
        public static T Find<T>([NotNull] this IList<T> collection, [NotNull] Function<T, bool> searchFunction)
        {
            // Chosen over the IEnumerable overload when the argument's static type is IList. Count
            // is read once, before the loop.
            var n = collection.Count;

            for (var i = 0; i < n; i++)
            {
                if (searchFunction(collection[i]))
                {
                    return collection[i];
                }
            }

            return default(T);
        }


        /// <summary>
        /// Searches a collection for elements that match a certain condition.
        /// Silverlight 3 compatible.
        /// </summary>
        /// <param name="collection">Collection to fetch matching values from.</param>
        /// <param name="searchFunction">The function containing the search criteria.</param>
        /// <typeparam name="T">Element type.</typeparam>
        public static List<T> FindAll<T>([NotNull] this IEnumerable<T> collection, [NotNull] Function<T, bool> searchFunction)
        {
            // Matches keep their source order.
            var l = new List<T>();

            foreach (var x in collection)
            {
                if (searchFunction(x))
                {
                    l.Add(x);
                }
            }

            return l;
        }


        /// <summary>
        /// Searches a collection for elements that match a certain condition.
        /// Silverlight 3 compatible.
        /// </summary>
        /// <param name="collection">Collection to fetch matching values from.</param>
        /// <param name="searchFunction">The function containing the search criteria.</param>
        /// <typeparam name="T">Element type.</typeparam>
        public static List<T> FindAll<T>([NotNull] this IList<T> collection, [NotNull] Function<T, bool> searchFunction)
        {
            var l = new List<T>();

            // Count is read once, so the loop bound does not follow later changes to the list.
            var n = collection.Count;
            for (var x = 0; x < n; x++)
            {
                if (searchFunction(collection[x]))
                {
                    l.Add(collection[x]);
                }
            }

            return l;
        }


        /// <summary>
        /// Compares all elements in a collection based on a specified criteria.
        /// Silverlight 3 compatible.
        /// </summary>
        /// <remarks>
        /// Note that method assumes that at least one element exists. This is
        /// to simplify the syntax of this method for calling functions.
        /// </remarks>
        /// <example>
        /// The following code demonstrates usage:
        /// <code>
        /// var strings = new List&lt;string>( new []{ "Alpha", "Beta", "Gamma" });
        /// var longest = CollectionExtensions.Compare(strings, (bestSoFar, current) => bestSoFar.Length > current.length ? bestSoFar : current);
        /// // Longest now equals "Gamma"
        /// </code>
        /// </example>
        /// <param name="list">List of items to be compared. Must have at least one element in it.</param>
        /// <param name="comparer">Comparer function. The first parameter to the comparer is the "best" item found so far, the second parameter is the next item in the list that should be compared.
        /// Your function should return the "best" value based on your requirements.</param>
        /// <typeparam name="T">Element type.</typeparam>
        /// <returns>Returns the "best" match based on the criteria defined in the provided comparer function.</returns>
        public static T Compare<T>([NotNull] IEnumerable<T> list, [NotNull] Function<T, T, T> comparer)
        {
            // The first element is both the seed and the first current item, so comparer is first
            // called with that element twice. The sequence is enumerated twice and must yield the
            // same items both times. An empty sequence returns default(T) without calling
            // comparer.
            var best = First(list);

            foreach (var current in list)
            {
                best = comparer(best, current);
            }

            return best;
        }


        /// <summary>
        /// Determines if the list contains a match, by evaluating each item in the list with the provided search function.
        /// </summary>
        /// <param name="list">List to determine if has a match.</param>
        /// <param name="search">Search function to evaluate.</param>
        /// <typeparam name="T">Element type.</typeparam>
        /// <returns>Returns true if the search function returns true for any element in the list, false otherwise.</returns>
        public static bool ContainsMatch<T>([NotNull] this IEnumerable<T> list, [NotNull] Function<T, bool> search)
        {
            // Stops at the first true, so later items are never passed to search.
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
        /// Returns a reversed version of the provided collection.
        /// Silverlight 3 compatible.
        /// </summary>
        /// <param name="arg">Collection to reverse.</param>
        /// <typeparam name="T">Element type.</typeparam>
        /// <returns>Reversed collection.</returns>
        [NotNull]
        public static T[] Reverse<T>([NotNull] this ICollection<T> arg)
        {
            // Fills from the end: for a, b, c the first item goes to the last slot, giving c, b,
            // a. The enumeration must yield exactly arg.Count items.
            var l = new T[arg.Count];
            var i = l.Length;

            foreach (var x in arg)
            {
                l[--i] = x;
            }

            return l;
        }


        /// <summary>
        /// Combies two lists into one.
        /// Silverlight 3 compatible.
        /// </summary>
        /// <param name="arg0">First list to combine.</param>
        /// <param name="arg1">Second list to combine.</param>
        /// <typeparam name="T">Element type.</typeparam>
        /// <returns>Returns a new list that is a combination of the provided lists.</returns>
        [NotNull]
        public static List<T> Combine<T>([NotNull] this ICollection<T> arg0, [NotNull] ICollection<T> arg1)
        {
            // Items of arg0 come first, then arg1; duplicates are kept.
            var newList = new List<T>(arg0.Count + arg1.Count);

            newList.AddRange(arg0);
            newList.AddRange(arg1);

            return newList;
        }


        [NotNull]
        public static List<T> CombineAll<T>(params ICollection<T>[] args)
        {
            // The first pass sums the counts so the list is allocated once at full size.
            var count = 0;
            for (var i = 0; i < args.Length; i++)
                count += args[i].Count;

            var newList = new List<T>(count);

            for (var i = 0; i < args.Length; i++)
                newList.AddRange(args[i]);

            return newList;
        }

        [NotNull]
        public static List<T> CombineAll<T>(params IEnumerable<T>[] args)
        {
            // Sized only by the number of sequences, not by their lengths; the list grows as
            // needed.
            var newList = new List<T>(args.Length);

            for (var i = 0; i < args.Length; i++)
                newList.AddRange(args[i]);

            return newList;
        }

        /// <summary>
        /// T1 : T lets a sequence of a derived type be added without casting. Each item goes
        /// through ICollection.Add, so the target's own rules apply.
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
            // Each added item is visible to the next Contains, so duplicates within listToAdd are
            // dropped too and the first occurrence wins.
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


        /// <summary>
        /// Groups items in a list based on a specified key in each item.
        /// </summary>
        /// <remarks>
        /// Mutli-level grouping also possible. Just use nested dictionaries.
        /// </remarks>
        /// <example>
        /// The following code demonstrates usage:
        /// <code>
        /// var items = new List&lt;Widget>();
        /// var grouped = items.Group(widget => widget.Color);
        /// // grouped is now Dictionary&lt;Color, IList&lt;Widget>> where each key is a color and each value is a list of widgets that match that color.
        /// </code>
        /// </example>
        /// <param name="items">Items to be grouped.</param>
        /// <param name="getgroup">Function to get the key from an item. This key is used in grouping.</param>
        /// <typeparam name="K">Type of the key.</typeparam>
        /// <typeparam name="T">Type of the item.</typeparam>
        /// <returns>A dictionary of groups for type T, keyed by K.</returns>
        [NotNull]
        public static IDictionary<K, IList<T>> Group<K, T>([NotNull] this IEnumerable<T> items, [NotNull] Function<T, K> getgroup)
        {
            var retVal = new Dictionary<K, IList<T>>();

            foreach (var item in items)
            {
                // The key is used as a Dictionary key, so getgroup must not return null.
                var group = getgroup(item);

                if (!retVal.ContainsKey(group))
                {
                    retVal.Add(group, new List<T>());
                }

                // Items keep their source order within each group.
                retVal[group].Add(item);
            }

            return retVal;
        }


        /// <summary>
        /// Returns a list of distinct values.
        /// </summary>
        /// <param name="items">Items to find distinct values in.</param>
        /// <typeparam name="T">Type of the item.</typeparam>
        [NotNull]
        public static IList<T> Distinct<T>([NotNull] ICollection<T> items)
        {
            // Keeps first occurrences in source order. Each item is checked against all kept
            // items, so the cost grows with the square of the count.
            var l = new List<T>();

            foreach (var x in items)
            {
                if (!l.Contains(x))
                {
                    l.Add(x);
                }
            }

            return l;
        }

        [NotNull]
        public static IList<T> Distinct<T>([NotNull] this ICollection<T> items, Function<T, T, bool> comparer)
        {
            var l = new List<T>();

            foreach (var x in items)
            {
                var found = false;

                foreach (var other in l)
                {
                    // The new item is passed first and a kept item second.
                    if (comparer(x, other))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    l.Add(x);
                }
            }

            return l;
        }


        /// <summary>
        /// Returns a dictionary that allows lookup on a key to determine the value
        /// without having to search a list.
        /// Silverlight 3 compatible.
        /// </summary>
        /// <param name="items">Items to search.</param>
        /// <param name="keyGenerator">Function to generate the key.</param>
        /// <typeparam name="TKey">Type of the key.</typeparam>
        /// <typeparam name="TVal">Type of the value.</typeparam>
        [NotNull]
        public static IDictionary<TKey, TVal> CreateDictionary<TKey, TVal>([NotNull] this IEnumerable<TVal> items, [NotNull] TypeConvert<TVal, TKey> keyGenerator)
        {
            var lookup = new Dictionary<TKey, TVal>();

            foreach (var item in items)
            {
                // Dictionary.Add throws on a duplicate key, so keyGenerator must give unique keys.
                lookup.Add(keyGenerator(item), item);
            }

            return lookup;
        }

        [NotNull]
        public static IDictionary<TKey, TVal> CreateDictionaryIgnoreDuplicates<TKey, TVal>([NotNull] IEnumerable<TVal> items, [NotNull] TypeConvert<TVal, TKey> keyGenerator)
        {
            var lookup = new Dictionary<TKey, TVal>();

            foreach (var item in items)
            {
                var key = keyGenerator(item);

                // The first item for each key is kept; later items with the same key are ignored.
                if (!lookup.ContainsKey(key))
                {
                    lookup.Add(key, item);
                }
            }

            return lookup;
        }

        public static TC Max<TC>(this IList<TC> collection, Function<TC, TC, TC> getlargest)
        {
            // getlargest receives the candidate first and the largest so far second. A single item
            // is returned without a call, and an empty list returns default(TC).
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

        public static TC Min<TC>(IList<TC> collection, Function<TC, TC, TC> getsmallest)
        {
            // Same order as Max: candidate first, smallest so far second; an empty list returns
            // default(TC).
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

        public static IList<TOut> Flatten<TIn, TOut>(ICollection<ICollection<TIn>> items, Function<TIn, TOut> getValue)
        {
            // Twice the outer count is only a starting capacity. Values keep the outer order, then
            // the inner order.
            var l = new List<TOut>(items.Count * 2);

            foreach (var innerItems in items)
            {
                foreach (var item in innerItems)
                {
                    l.Add(getValue(item));
                }
            }

            return l;
        }
    }
}
