/*
 * Copies a NameValueCollection into a string dictionary, returning null for null input.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Garvelin.Components.Common
{
    public static class NameValueCollectionExtensions
    {
        public static IDictionary<string, string> ToDictionary(this NameValueCollection collection)
        {
            if (collection == null)
            {
                return null;
            }

            var retVal = new Dictionary<string, string>();
            foreach (var key in collection.AllKeys)
            {
                // Entries added with a null key are skipped, because a Dictionary cannot hold a
                // null key.
                if (key == null)
                {
                    continue;
                }

                if (retVal.ContainsKey(key))
                {
                    // The indexer joins several values for one key with commas, so a key added
                    // with 1 and 2 maps to "1,2".
                    retVal[key] = collection[key];
                }
                else
                {
                    retVal.Add(key, collection[key]);
                }
            }

            return retVal;
        }
    }
}
