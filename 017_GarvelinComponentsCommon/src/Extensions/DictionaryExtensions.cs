/*
 * Adds a guarded insert that reports whether the key was new, and a serializer that turns a string
 * dictionary into query-string text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Garvelin.Components.Common.Extensions
{
    public static class DictionaryExtensions
    {
        public static bool TryAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }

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
                return string.Empty;
            }

            // Only values are URL-encoded; keys are written as they are, and pairs follow the
            // dictionary's enumeration order, so {"q": "a b"} becomes "q=a+b".
            var list = dictionary.Select(pair => pair.Key + "=" + HttpUtility.UrlEncode(dictionary[pair.Key]))
                .ToList();

            return string.Join("&", list);
        }
    }
}
