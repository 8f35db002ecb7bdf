/*
 * Saves string settings as an XML file of key-value items under a root folder that the subclass
 * chooses. Items is the serialized list, and Values is a dictionary built from it on first read;
 * all edits go to that dictionary. Load fills Items from the file through the optional provider's
 * decryption, and Save rebuilds Items from Values through its encryption. Load must run before
 * Values is first read, because Values is built only once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Serialization;

namespace Foundation
{
    public abstract class NSDefaultsStore
    {
        #region Defaults To Keys
        protected IDictionary<string, string> _values;
        #endregion

        /// <summary>
        /// Null for stores built with the parameterless constructor; values are then loaded and
        /// saved unchanged.
        /// </summary>
        protected readonly IStoreProvider _storeProvider;

        public abstract string GetStorePathRoot();

        public virtual string FileName { get { return "Settings.xml"; } }

        /// <summary>
        /// For example, with a root of C:\ProgramData this gives C:\ProgramData\Garvelin\Mission
        /// Control\Settings.xml.
        /// </summary>
        public virtual string SettingsPath { get { return Path.Combine(GarvelinDirectoryPath, FileName); } }

        public string GarvelinDirectoryPath
        {
            get
            {
                // Combines the root with a fixed two-level subfolder and creates that folder if it
                // is missing, so every read of this property can touch the disk.
                var dir = Path.Combine(GetStorePathRoot(), "Garvelin\\Mission Control");

                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                return dir;
            }
        }

        /// <summary>
        /// Excluded from XML so that only Items is written.
        /// </summary>
        [XmlIgnore]
        public virtual IDictionary<string, string> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, string>();

                    if (Items != null)
                    {
                        foreach (var item in Items)
                        {
                            // Add throws if a key appears more than once in Items.
                            _values.Add(item.Key, item.Value);
                        }
                    }
                }
                return _values;
            }
        }

        public List<KeyValuePair> Items { get; set; }

        public NSDefaultsStore() { }
        public NSDefaultsStore(IStoreProvider storePathProvider) { _storeProvider = storePathProvider; }

        /// <summary>
        /// Reads the file into a new T and copies its items, after decryption, onto this instance.
        /// It returns that new T, not this instance. If the file is missing or unreadable it
        /// returns null and leaves Items unchanged.
        /// </summary>
        public virtual T Load<T>() where T : NSDefaultsStore
        {
            var deserialised = DeserialiseFromFile<T>(SettingsPath);

            if (deserialised != null)
            {
                Items = deserialised.Items.Select(kvp =>
                {
                    if (_storeProvider != null)
                    {
                        var result = _storeProvider.DecryptSetting(kvp);
                        var decrypted = result.Item1;
                        var setting = result.Item2;
                        if (decrypted)
                        {
                            return setting;
                        }
                        else
                        {
                            // Overwrite the setting file with an empty string to
                            // ignore the encrypted value as the encryption
                            // engine has likely changed
                            return new KeyValuePair(kvp.Key, string.Empty);
                        }
                    }
                    else
                    {
                        return kvp;
                    }
                }).ToList();
            }

            return deserialised;
        }

        public virtual void Save()
        {
            // Items is created if absent. Then, under a lock on Items, it is rebuilt from Values
            // and this object is written to SettingsPath.
            if (Items == null)
            {
                Items = new List<KeyValuePair>();
            }

            lock (Items)
            {
                // Values builds the dictionary from Items if it was never read, so it is read
                // before Items is cleared.
                var keys = Values.Keys;
                Items.Clear();

                foreach (var key in keys)
                {
                    // _values is non-null here because Values was just read.
                    var setting = new KeyValuePair(key, _values[key]);

                    if (_storeProvider != null)
                    {
                        var result = _storeProvider.EncryptSetting(setting);
                        var encrypted = result.Item1;
                        var encryptedSetting = result.Item2;
                        //Dont save the setting if we can't encrypt it
                        if (!encrypted)
                        {
                            continue;
                        }
                        else
                        {
                            setting = encryptedSetting;
                        }
                    }

                    Items.Add(setting);
                }

                // XmlSerializer uses the runtime type, so the root element names the subclass, and
                // Load must be called with that same type.
                SerialiseToFile(this, SettingsPath);
            }
        }

        /// <summary>
        /// A class with a parameterless constructor and public setters, which is what XmlSerializer
        /// needs to read and write it.
        /// </summary>
        public class KeyValuePair
        {
            public KeyValuePair(string key, string val)
            {
                Key = key;
                Value = val;
            }

            public KeyValuePair() { }
            public string Key { get; set; }
            public string Value { get; set; }
        }
        //serialise objects Serialised using their XML serialisation annotations
        public void SerialiseToFile(object obj, string path)
        {
            // FileMode.Create truncates an existing file, so the file holds only this
            // serialization.
            using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                var serialiser = new XmlSerializer(obj.GetType());
                serialiser.Serialize(fileStream, obj);
            }
        }

        public string SerialiseToString(object obj)
        {
            using (var stream = new MemoryStream())
            {
                var serialiser = new XmlSerializer(obj.GetType());
                serialiser.Serialize(stream, obj);
                var bytes = stream.ToArray();
                return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            }
        }

        #region Deserialise Methods
        public T DeserialiseFromFile<T>(string path)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    // A missing file returns default at once. XML errors are caught inside
                    // DeserialiseFromString and never retried; only an IOException reaches the
                    // retry below.
                    return File.Exists(path) ? DeserialiseFromString<T>(File.ReadAllText(path)) : default;
                }
                catch (IOException)
                {
                    // Occurs if the file is in use(either by the services or another user). It is read
                    // again for up to two seconds, as loading no settings would have the next Save
                    // write over them.
                    if (attempt == 20)
                        return default;
                    Thread.Sleep(100);
                }
            }
        }

        public T DeserialiseFromString<T>(string xml)
        {
            // Null input, or any error during deserialization, gives default; the exception is
            // written to the console.
            if (xml == null)
            {
                return default;
            }

            try
            {
                using (var reader = new StringReader(xml))
                {
                    var serialiser = new XmlSerializer(typeof(T));
                    return (T)serialiser.Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return default;
            }
        }
        #endregion
    }
}
