using System.Collections.Generic;
using System.Collections.Specialized;

namespace Garvelin.Components.Common.Extensions
{
    /// <summary>
    /// Multiple values under one key arrive already comma-joined by the collection's indexer.
    /// </summary>
    public static class NameValueCollectionExtensions
    {
        public static IDictionary<string, string> ToDictionary(this NameValueCollection collection)
        {
            if (collection == null)
            {
                return null;
            }

            var dictionary = new Dictionary<string, string>();

            foreach (var key in collection.AllKeys)
            {
                // A null key from AllKeys makes ContainsKey throw.
                if (dictionary.ContainsKey(key))
                {
                    dictionary[key] = collection[key];
                }
                else
                {
                    dictionary.Add(key, collection[key]);
                }
            }

            return dictionary;
        }
    }
}
