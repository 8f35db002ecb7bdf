using System.Collections.Generic;
using System.Xml.Serialization;

namespace Foundation
{
    /// <summary>
    /// User settings store whose root folder comes from its store provider. It can also replace the
    /// value dictionary, or delete keys and then save.
    /// </summary>
    public class NSUserDefaultsStore : NSDefaultsStore
    {
        /// <summary>
        /// Load needs this constructor to deserialize. An instance built this way has no provider,
        /// so GetStorePathRoot cannot be called on it.
        /// </summary>
        public NSUserDefaultsStore() : base() { }
        public NSUserDefaultsStore(IStoreProvider storeProvider) : base(storeProvider) { }

        public override string GetStorePathRoot()
        {
            return _storeProvider.GetStorePathRoot();
        }

        #region Setters

        public void OverrideValues(IDictionary<string, string> values)
        {
            _values = values;
        }

        /// <summary>
        /// Keys that are not present are skipped, and the file is rewritten once after all
        /// removals.
        /// </summary>
        public void RemoveData(string[] keys)
        {
            foreach (var key in keys)
            {
                Values.Remove(key);
            }

            Save();
        }
        #endregion
    }
}
