/*
 * Adds helpers on dictionaries: one adds a pair only when its key is new, the other joins string
 * pairs into a query string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Garvelin.Components.Common
{
    public static class DictionaryExtensions
    {
        public static bool TryAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }
            // An existing key keeps its value and the call returns false.
            if (!dictionary.ContainsKey(key))
            {
                dictionary.Add(key, value);
                return true;
            }

            return false;
        }

        public static string ToQueryString(this IDictionary<string, string> dictionary)
        {
            if (dictionary == null || !dictionary.Any())
            {
                return String.Empty;
            }

            // Only values are URL-encoded; keys are used as they are. Example: {q: "a b"} gives
            // q=a+b, with pairs in enumeration order.
            return String.Join("&", dictionary.Select(pair => pair.Key + "=" + HttpUtility.UrlEncode(dictionary[pair.Key])).ToList());
        }
    }
}
