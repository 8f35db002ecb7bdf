/*
 * Key-value settings kept as strings in an NSDefaultsStore, with typed getters and setters that
 * convert through invariant-culture text. Each subclass creates and loads its store in its
 * constructor. Writes change only the in-memory dictionary until Synchronize saves it to disk.
 * NSDefaultsResolver returns an assigned override instance if there is one, otherwise the shared
 * user defaults.
 */
using System.Globalization;
using System.Xml.Serialization;

namespace Foundation
{
    public abstract class NSDefaults
    {
        /// <summary>
        /// Set by each subclass constructor. Every member here reads it, and the locks require it
        /// to be non-null.
        /// </summary>
        protected NSDefaultsStore _store;

        public NSDefaults()
        {

        }

        public void Synchronize()
        {
            lock (_store)
            {
                _store.Save();
            }
        }

        /// <summary>
        /// Returns null for an absent key. A key cleared by RemoveObject yields an NSString
        /// wrapping null, which converts to a null string.
        /// </summary>
        public NSString this[string key]
        {
            get
            {
                if (!_store.Values.ContainsKey(key)) return null;
                return new NSString(_store.Values[key]);
            }
        }

        public void SetString(string text, string key)
        {
            lock (_store)
            {
                if (_store.Values.ContainsKey(key))
                {
                    _store.Values[key] = text;
                }
                else
                {
                    _store.Values.Add(key, text);
                }
            }
        }

        public string StringForKey(string key)
        {
            // Reads take no lock, unlike the writers.
            if (!_store.Values.ContainsKey(key)) return null;
            return _store.Values[key];
        }

        public bool BoolForKey(string key)
        {
            bool value = false;
            // A missing key passes null, so TryParse fails and false is returned. Parsing ignores
            // case, so the "True" that SetBool stores reads back as true.
            bool.TryParse(StringForKey(key), out value);
            return value;
        }

        public void SetBool(bool val, string key)
        {
            SetString(val.ToString(CultureInfo.InvariantCulture), key);
        }

        public int IntForKey(string key)
        {
            int value = 0;
            // Missing or unparsable text gives 0.
            int.TryParse(StringForKey(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }

        public void SetInt(int val, string key)
        {
            SetString(val.ToString(CultureInfo.InvariantCulture), key);
        }

        public float FloatForKey(string key)
        {
            float value = 0;
            float.TryParse(StringForKey(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }

        public void SetFloat(float val, string key)
        {
            SetString(val.ToString(CultureInfo.InvariantCulture), key);
        }

        public void RemoveObject(string key)
        {
            lock (_store)
            {
                if (_store.Values.ContainsKey(key))
                {
                    // The key is kept with a null value rather than deleted, and nothing is
                    // written to disk until Synchronize.
                    _store.Values[key] = null;
                }
            }
        }
    }

    public class UserDefaults : NSDefaults
    {
        public UserDefaults() : base()
        {
            _store = new NSUserDefaultsStore(new ProgramDataStoreProvider());
            _store.Load<NSUserDefaultsStore>();
        }
    }

    public class MachineDefaults : NSDefaults
    {
        public MachineDefaults() : base()
        {
            _store = new NSMachineDefaultsStore();
            _store.Load<NSMachineDefaultsStore>();
        }
    }

    public static class NSDefaultsResolver
    {
        public static NSDefaults OverrideDefaults = null;

        public static NSDefaults Resolve()
        {
            if (OverrideDefaults != null)
            {
                return OverrideDefaults;
            }
            else
            {
                return NSUserDefaults.StandardUserDefaults;
            }
        }
    }
}
