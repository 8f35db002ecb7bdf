/*
 * Stores small named byte blobs so they persist on the device, and builds a machine identifier
 * from hardware properties queried through WMI. SavePersistentData writes a blob to a file under
 * the application directory, when that directory exists, and to a binary value under a
 * local-machine registry key. LoadPersistentData reads the registry first and falls back to the
 * file. GetInfo runs one WMI select and returns the first result's property as text, or an empty
 * string on failure. The two ID builders join its results with hyphens.
 */
using System;
using System.IO;
using System.Management;
using System.Text;
using Garvelin.Common;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Settings;
using Garvelin.IO;
using Microsoft.Win32;

namespace Garvelin.Security
{
    internal static class DeviceHelper
    {
        [NotNull]
        private static readonly string FlashRoot = SystemSettings.Current.ApplicationDirectory;

        [NotNull]
        private static readonly string RegistryRoot = "SOFTWARE\\Garvelin Aerospace Limited\\Fast Plan";

        internal static void SavePersistentData([NotNull]string dataName, [NotNull]byte[] byteData)
        {
            // The file copy is optional: when the folder is missing, only the registry copy is
            // written.
            if (Directory.Exists(FlashRoot))
            {
                string flashPath = Path.Combine(FlashRoot, dataName);
                // A copy from an earlier save carries Hidden and System attributes (set below), so
                // it is removed before the new bytes are written.
                FileHelper.DeleteFile(flashPath);
                FileHelper.WriteAllBytes(flashPath, byteData);
                FileInfo fileInfo = new FileInfo(flashPath);
                fileInfo.Attributes = FileAttributes.Hidden | FileAttributes.System | FileAttributes.Archive; //use as a security measure
            }

            // Writing under HKEY_LOCAL_MACHINE needs write access to that hive; if this fails, the
            // file copy above has already been written.
            RegistryKey localSubKey = Registry.LocalMachine.OpenSubKey(RegistryRoot, RegistryKeyPermissionCheck.ReadWriteSubTree);

            if (localSubKey == null)
            {
                // The key is created and then reopened, so localSubKey is obtained the same way on
                // both paths.
                Registry.LocalMachine.CreateSubKey(RegistryRoot);
                localSubKey = Registry.LocalMachine.OpenSubKey(RegistryRoot, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }

            // A byte array is stored as a binary value named after dataName, replacing any earlier
            // value.
            localSubKey.SetValue(dataName, byteData);
            localSubKey.Close();
        }

        [CanBeNull]
        internal static byte[] LoadPersistentData([NotNull]string dataName)
        {
            byte[] registryData;

            //First load from registry.
            using (RegistryKey localSubKey = Registry.LocalMachine.OpenSubKey(RegistryRoot,RegistryKeyPermissionCheck.ReadSubTree ))
                registryData = localSubKey == null ? null : localSubKey.GetValue(dataName) as byte[];

            // The registry copy wins; a value of another type gives null from the as-cast and
            // falls through to the file.
            if (registryData != null)
                return registryData;

            //Read from flash if available.
            string flashPath = Path.Combine(FlashRoot, dataName);
            if (Directory.Exists(FlashRoot) && File.Exists(flashPath))
                return FileHelper.ReadAllBytes(flashPath);

            // Null only when neither copy is found.
            return null;
        }

        private static string GetInfo(string key, string property)
        {
            StringBuilder sb = new StringBuilder();

            try
            {
                // key is the WMI class and property the column, and both go straight into the
                // query text.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(string.Format("select {0} from {1}", property, key));

                foreach (ManagementObject share in searcher.Get())
                {
                    sb.Append(share.Properties[property].Value);
                    // Only the first object is used; with no objects the builder stays empty.
                    break;
                }
            }
            catch (Exception ex)
            {
                // Any WMI error is logged and swallowed, so that part of an ID becomes an empty
                // string.
                Logging.Instance.LogError(string.Format("Failed Selecting {0} from {1}. It is likely that WMI has become corrupt.", property, key), ex);
            }
            
            return sb.ToString();
        }

        /// <summary>
        /// The form is "&lt;board serial&gt;-&lt;processor id&gt;", or just "-" when both queries
        /// fail; the same string seeds the key that protects saved private keys and is the prefix
        /// checked when device info is loaded.
        /// </summary>
        internal static string GetSafeDeviceId()
        {
            StringBuilder deviceId = new StringBuilder();
            deviceId.Append(GetInfo("Win32_BaseBoard", "SerialNumber"));
            deviceId.Append('-');
            deviceId.Append(GetInfo("Win32_Processor", "ProcessorId"));
            return deviceId.ToString();
        }

        [Obsolete("This device ID generator uses usb attachments.")]
        [NotNull]
        internal static string GetDeviceId()
        {
            StringBuilder deviceId = new StringBuilder();
            deviceId.Append(GetInfo("Win32_BaseBoard", "SerialNumber"));
            deviceId.Append('-');
            deviceId.Append(GetInfo("Win32_Processor", "ProcessorId"));
            deviceId.Append('-');

            // Only the first disk drive is used. Its text after the last backslash loses dots and
            // ampersands, so "A\B\1&2.3" gives "123"; an empty result leaves this part empty.
            string pnpDeviceId = GetInfo("Win32_DiskDrive", "PNPDeviceID");
            string[] splitPnNdeviceId = pnpDeviceId.Split(new[] { '\\' });
            pnpDeviceId = splitPnNdeviceId[splitPnNdeviceId.Length - 1]
                .Replace(".", string.Empty)
                .Replace("&", string.Empty);

            deviceId.Append(pnpDeviceId);
            return deviceId.ToString();
        }
    }
}
