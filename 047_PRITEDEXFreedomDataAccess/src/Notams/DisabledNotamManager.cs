/*
 * Keeps the set of NOTAM codes the user has disabled and persists it as an XML file in the
 * settings directory. The constructor reads that file if it exists, and otherwise starts with an
 * empty set. Every disable, enable or clear rewrites the whole file at once, and lookups use only
 * the in-memory set.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Garvelin.IO.Serialisation;
using PRITEDEX.Freedom.Settings;

namespace PRITEDEX.Freedom.DataAccess.Notams
{
    public class DisabledNotamManager
    {
        private readonly DisabledNotamStore _store;
        /// <summary>
        /// This is resolved once per instance when the field initializes, so a later change to the
        /// settings directory is not seen.
        /// </summary>
        private readonly string _storePath = Path.Combine(SystemSettings.Current.SettingsDirectory, "DisabledNotams.xml");
        
        internal DisabledNotamManager()
        {
            if (File.Exists(_storePath) == true)
            {
                _store = XmlSerialisationSupport.DeserialiseFromFile<DisabledNotamStore>(_storePath);
            }
            else
            {
                _store = new DisabledNotamStore();
            }
        }

        public bool IsNotamDisabled(string notamCode)
        {
            return _store.DisabledNotamCodes.Contains(notamCode);
        }

        public void DisableNotam(string code)
        {
            // Adding a code that is already in the set leaves the set unchanged, but the file is
            // still rewritten.
            _store.DisabledNotamCodes.Add(code);

            Save();
        }

        public void EnableNotam(string code)
        {
            // Removing a code that is not in the set does nothing to the set; the file is saved
            // anyway.
            _store.DisabledNotamCodes.Remove(code);

            Save();
        }

        public void ClearDisabledNotams()
        {
            _store.DisabledNotamCodes.Clear();

            Save();
        }

        private void Save()
        {
            XmlSerialisationSupport.SerialiseToFile(_store, _storePath);
        }
    }

    public class DisabledNotamStore
    {
        public DisabledNotamStore()
        {
            DisabledNotamCodes = new HashSet<string>();
        }

        [XmlArray]
        [XmlArrayItem("NotamCode")]
        public HashSet<string> DisabledNotamCodes { get; set; }
    }
}
