/*
 * Supplies the settings root for user defaults. It uses the per-user roaming application data
 * folder when a UseRoaming.txt marker file sits beside the executing assembly, and the common
 * application data folder otherwise. Its encrypt and decrypt steps always report success and
 * return the setting unchanged, so values reach the file as written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace Foundation
{
    public class ProgramDataStoreProvider : IStoreProvider
    {
        const string RoamingFileName = "UseRoaming.txt";

        public string GetStorePathRoot()
        {
            if (File.Exists(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), RoamingFileName)))
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            }
            else
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            }
        }

        public (bool, NSDefaultsStore.KeyValuePair) EncryptSetting(NSDefaultsStore.KeyValuePair setting)
        {
            return (true, setting);
        }

        public (bool, NSDefaultsStore.KeyValuePair) DecryptSetting(NSDefaultsStore.KeyValuePair setting)
        {
            return (true, setting);
        }
    }
}
