/*
 * Collects machine facts for reports: Windows version and bitness, running processes, physical
 * memory, C: drive size and free space, processor and printer details, antivirus products and
 * installed applications. The sources are the Environment class, the process list, WMI queries and
 * the local-machine registry. Every query except the unfiltered installed-applications call
 * catches its own exceptions and puts a bracketed error marker with the exception message into its
 * result, so callers can print the output without checking for failures.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;
using System.Security.Principal;
using Microsoft.Win32;

namespace Garvelin.Common.SystemReporter
{
    public enum WindowsPlatform
    {
        WinXP,
        Win7
    }

    #region Class: SystemInfo

    public static class SystemInfo
    {
        #region Class: Operating System

        public static class OS
        {
            /// <summary>
            /// Maps the platform and version numbers to a name, then adds the service pack and
            /// bitness: Win32NT 6.1 with no service pack in an AMD64 process gives "Windows 7
            /// 64-bit". A platform or number not listed leaves the name empty, and the empty string
            /// is returned.
            /// </summary>
            public static string GetOsVersion()
            {
                var os = String.Empty;
                try
                {
                    var osInfo = Environment.OSVersion;
                    var version = osInfo.Version;

                    if (osInfo.Platform == PlatformID.Win32Windows)
                        switch (version.Minor)
                        {
                            case 0:
                                os = "95";
                                break;
                            case 10:
                                os = version.Revision.ToString() == "2222A" ? "98SE" : "98";
                                break;
                            case 90:
                                os = "Me";
                                break;
                        }
                    else if (osInfo.Platform == PlatformID.Win32NT)
                        switch (version.Major)
                        {
                            case 3:
                                os = "NT 3.51";
                                break;
                            case 4:
                                os = "NT 4.0";
                                break;
                            case 5:
                                os = version.Minor == 0 ? "2000" : "XP";
                                break;
                            case 6:
                                // Minor versions 0 to 2 map to Vista, 7 and 8; any higher minor
                                // under major 6 is reported as 8.1.
                                if (version.Minor == 0)
                                    os = "Vista";
                                else if (version.Minor == 1)
                                    os = "7";
                                else if (version.Minor == 2)
                                    os = "8";
                                else
                                    os = "8.1";
                                break;
                            case 10:
                                os = "10";
                                break;
                        }

                    if (os != "")
                    {
                        os = "Windows " + os;
                        if (osInfo.ServicePack != "")
                            os = os + " " + osInfo.ServicePack;
                        os = os + " " + GetOsArchitecture() + "-bit";
                    }
                }
                catch (Exception ex)
                {
                    // Any exception replaces the whole result with an error marker carrying its
                    // message.
                    os = "[ERROR_OBTAINING_OPERATING_SYSTEM]  [ " + ex.Message + " ]";
                }
                return os;
            }

            private static int GetOsArchitecture()
            {
                var pa = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");
                // Compares the first three characters of PROCESSOR_ARCHITECTURE with "x86",
                // ignoring case: "x86" gives 32, "AMD64" gives 64, and an unset or empty variable
                // gives 32.
                return (!String.IsNullOrEmpty(pa) && String.Compare(pa, 0, "x86", 0, 3, true) != 0) ? 64 : 32;
            }

            /// <summary>
            /// Entries read "&lt;id&gt;  &lt;name&gt;" and are sorted as strings, so "10  a" comes
            /// before "9  b". If enumeration fails, the error entry is sorted in with whatever was
            /// already collected.
            /// </summary>
            public static List<String> GetActiveProcesses()
            {
                var processList = new List<string>();
                try
                {
                    foreach (var myProcess in Process.GetProcesses())
                        processList.Add(myProcess.Id + "  " + myProcess.ProcessName);
                }
                catch (Exception ex)
                {
                    processList.Add("[ERROR_OBTAINING_LIST_OF_CURRENT_PROCESSES] [ " + ex.Message + "]");
                }
                processList.Sort();
                return processList;
            }
        }

        #endregion

        #region Class: Hardware

        public static class Hardware
        {
            /// <summary>
            /// When the query returns several objects, the last one's TotalPhysicalMemory wins.
            /// Bytes are divided by 1024 three times and shown with two decimals using the current
            /// culture's separators, so 8589934592 becomes "8.00 GB" and no results give "0.00 GB".
            /// </summary>
            public static string GetAvailableMemory()
            {
                double memBytes = 0;
                double memGb = 0;

                try
                {
                    var searcher = new ManagementObjectSearcher
                    {
                        Query = new ObjectQuery("SELECT TotalPhysicalMemory FROM Win32_ComputerSystem")
                    };
                    foreach (var mgntObject in searcher.Get())
                    {
                        var managementObject = (ManagementObject) mgntObject;
                        memBytes = Convert.ToDouble(managementObject["TotalPhysicalMemory"]);
                    }
                    memGb = memBytes/1024/1024/1024;
                    return memGb.ToString("N2") + @" GB";
                }
                catch (Exception ex)
                {
                    return @"[ERROR_OBTAINING_AVAILABLE_SYSTEM_RAM] [ " + ex.Message + @" ]";
                }
            }

            /// <summary>
            /// Names are upper-cased and sorted; when an error occurs the sort is skipped, and the
            /// error entry follows whatever was collected.
            /// </summary>
            public static List<String> GetAvailablePrinters()
            {
                var printerList = new List<string>();
                try
                {
                    var scope = new ManagementScope(ManagementPath.DefaultPath);
                    scope.Connect();

                    var query = new SelectQuery
                    {
                        QueryString = "Select * from win32_Printer"
                    };

                    var searcher = new ManagementObjectSearcher(scope, query);
                    foreach (ManagementObject mObj in searcher.Get())
                        printerList.Add(mObj["Name"].ToString().ToUpper());

                    printerList.Sort();
                }
                catch (Exception ex)
                {
                    printerList.Add("[ERROR_OBTAINING_LIST_OF_LOCAL_PRINTERS] [ " + ex.Message + " ]");
                }
                return printerList;
            }

            /// <summary>
            /// Reads only drive C: through WMI; Size in bytes is scaled to GB with two decimals, as
            /// in GetAvailableMemory.
            /// </summary>
            public static string GetTotalDiskSize()
            {
                var dSizeGB = "0";
                try
                {
                    double dSize = 0;

                    var disk = new ManagementObject("win32_logicaldisk.deviceid=\"c:\"");
                    disk.Get();
                    dSize = Convert.ToDouble(disk["Size"])/1024/1024/1024;
                    dSizeGB = dSize.ToString("N2") + " GB";
                }
                catch (Exception ex)
                {
                    dSizeGB = "[ERROR_OBTAINING_TOTAL_DISK_SPACE] [ " + ex.Message + "]";
                }
                return dSizeGB;
            }

            public static string GetFreeDiskSpace()
            {
                var dSizeGb = "0";
                try
                {
                    double dSize = 0;

                    var disk = new ManagementObject("win32_logicaldisk.deviceid=\"c:\"");
                    disk.Get();
                    // Same steps as GetTotalDiskSize, but using the FreeSpace property.
                    dSize = Convert.ToDouble(disk["FreeSpace"])/1024/1024/1024;
                    dSizeGb = dSize.ToString("N2") + " GB";
                }
                catch (Exception ex)
                {
                    dSizeGb = "[ERROR_OBTAINING_FREE_DISK_SPACE] [ " + ex.Message + "]";
                }
                return dSizeGb;
            }

            /// <summary>
            /// Lists the first processor ID, then four registry lines for each of processor indexes
            /// 0 to 3, whatever the machine's processor count.
            /// </summary>
            public static List<String> GetProcessorInformation()
            {
                var myArrayList = new List<string>();
                try
                {
                    myArrayList.Add("Serial/ID: " + GetProcessorID());
                    myArrayList.AddRange(ReadCpuIdentifiers(0));
                    myArrayList.AddRange(ReadCpuIdentifiers(1));
                    myArrayList.AddRange(ReadCpuIdentifiers(2));
                    myArrayList.AddRange(ReadCpuIdentifiers(3));
                }
                catch (Exception ex)
                {
                    myArrayList.Add("[ERROR_OBTAINING_CPU_INFORMATION] [ " + ex.Message + "]");
                }
                return myArrayList;
            }

            private static string GetProcessorID()
            {
                var processorID = String.Empty;

                try
                {
                    var mc = new ManagementClass("Win32_Processor");
                    // Only the first non-empty ProcessorId is kept; later instances are skipped
                    // once one is set. A null property value throws and turns the result into the
                    // error marker.
                    foreach (var mo in mc.GetInstances())
                        if (processorID == String.Empty)
                            processorID = mo.Properties["ProcessorId"].Value.ToString();
                }
                catch (Exception ex)
                {
                    processorID = "[ERROR_OBTAINING_CPU_SERIAL_INFORMATION] [ " + ex.Message + "]";
                }

                return processorID;
            }

            /// <summary>
            /// Builds four lines for one index from the CentralProcessor registry subkey of that
            /// number. A missing key or value throws inside the try, so lines already added stay
            /// and one error entry follows them; an index with no key therefore yields only that
            /// entry.
            /// </summary>
            private static List<String> ReadCpuIdentifiers(int centralProcessorId)
            {
                var cpuNumber = centralProcessorId.ToString();
                var cpuInfo = String.Empty;
                var myArrayList = new List<string>();
                try
                {
                    var myRegKey = @"HARDWARE\DESCRIPTION\System\CentralProcessor\" + cpuNumber;
                    using (var key = Registry.LocalMachine.OpenSubKey(myRegKey))
                    {
                        cpuInfo = "CPU No. " + cpuNumber + ": Vendor ID: " + key.GetValue("VendorIdentifier").ToString();
                        myArrayList.Add(cpuInfo);

                        cpuInfo = "CPU No. " + cpuNumber + ": Name/Details: " + key.GetValue("ProcessorNameString").ToString();
                        myArrayList.Add(cpuInfo);

                        // The ~MHz value gets a " MHz" suffix, for example "CPU No. 0: Speed: 2400
                        // MHz".
                        cpuInfo = "CPU No. " + cpuNumber + ": Speed: " + key.GetValue("~MHz").ToString() + " MHz";
                        myArrayList.Add(cpuInfo);

                        cpuInfo = "CPU No. " + cpuNumber + ": Identifier: " + key.GetValue("Identifier").ToString();
                        myArrayList.Add(cpuInfo);
                    }
                }
                catch (Exception ex)
                {
                    myArrayList.Add("[ERROR_OBTAINING_CPU_INFORMATION] [ " + ex.Message + "]");
                }
                return myArrayList;
            }
        }

        #endregion

        #region Class: FileSystem

        public static class FileSystem
        {
            /// <summary>
            /// WinXP selects the root\SecurityCenter namespace and Win7 selects
            /// root\SecurityCenter2, both on the local machine by name; any other value keeps the
            /// "2" default.
            /// </summary>
            public static List<String> GetAntiVirusSoftware(WindowsPlatform windowsPlatform)
            {
                var myArrayList = new List<string>();
                var platformValue = "2";

                switch (windowsPlatform)
                {
                    case WindowsPlatform.WinXP:
                        platformValue = "";
                        break;
                    case WindowsPlatform.Win7:
                        platformValue = "2";
                        break;
                }

                var securityCenterName = "\\\\" + Environment.MachineName + "\\root\\SecurityCenter" + platformValue;

                try
                {
                    var avSearcher = new ManagementObjectSearcher
                        (securityCenterName, "SELECT * FROM AntivirusProduct");
                    var avAppCollection = avSearcher.Get();

                    // An empty result gives a single marker entry instead of an empty list; names
                    // are sorted only when some are found.
                    if (avAppCollection.Count > 0)
                    {
                        foreach (var myItem in avAppCollection)
                        {
                            myArrayList.Add(myItem["displayName"].ToString());
                        }
                        myArrayList.Sort();
                    }
                    else
                    {
                        myArrayList.Add("[UNABLE_TO_DETECT_ANY_ANTIVIRUS_INSTALLS]");
                    }
                }
                catch (Exception ex)
                {
                    myArrayList.Add("[ERROR_OBTAINING_ANTIVIRUS_INFORMATION] [ " + ex.Message + " ]");
                }
                return myArrayList;
            }

            /// <summary>
            /// Keeps applications whose lower-cased name starts with any of the lower-cased
            /// comma-separated prefixes, each application at most once, then sorts them. Prefixes
            /// are not trimmed, so "ad, ms" tests "ad" and " ms"; an empty includeText gives one
            /// empty prefix, which matches every application. A null includeText, or an exception
            /// from the full list, ends in a single error entry.
            /// </summary>
            public static List<String> GetInstalledApplications(string includeText)
            {
                var myArrayList = new List<string>();
                try
                {
                    var inclusionList = new List<string>(includeText.Split(','));
                    var fullList = new List<string>(GetInstalledApplications());

                    var applicationName = String.Empty;
                    var prefix = String.Empty;

                    for (var i = 0; i < fullList.Count; i++)
                    {
                        applicationName = fullList[i].ToLower();
                        for (var j = 0; j < inclusionList.Count; j++)
                        {
                            prefix = inclusionList[j].ToLower();
                            if (applicationName.StartsWith(prefix))
                                if (!myArrayList.Contains(fullList[i]))
                                    myArrayList.Add(fullList[i]);
                        }
                    }
                }
                catch (Exception ex)
                {
                    myArrayList.Add("[ERROR_OBTAINING_SPECIFIC_LIST_OF_INSTALLED_APPLICATIONS] [ " + ex.Message + "]");
                }
                myArrayList.Sort();
                return myArrayList;
            }

            /// <summary>
            /// Reads each subkey of the local-machine Uninstall key and keeps those with a
            /// DisplayName, adding " [location]" when InstallLocation is non-empty, so "Foo"
            /// installed in C:\Foo becomes "Foo [C:\Foo]". Duplicate texts are kept once, and the
            /// list is re-sorted after each subkey.
            /// </summary>
            public static List<String> GetInstalledApplications()
            {
                var appName = String.Empty;
                string registryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
                var itemList = new List<string>();

                // This open and the subkey loop sit outside the try, so a missing Uninstall key
                // throws to the caller; only errors while reading a single subkey are caught.
                using (var key = Registry.LocalMachine.OpenSubKey(registryKey))
                {
                    foreach (var subkeyName in key.GetSubKeyNames())
                    {
                        using (var subkey = key.OpenSubKey(subkeyName))
                        {
                            try
                            {
                                if (subkey.GetValue("DisplayName") != null)
                                {

                                    appName = subkey.GetValue("DisplayName").ToString();
                                    if (subkey.GetValue("InstallLocation") != null &&
                                        subkey.GetValue("InstallLocation").ToString() != "")
                                        appName = appName + " [" + subkey.GetValue("InstallLocation") + "]";

                                    if (!itemList.Contains(appName))
                                        itemList.Add(appName);
                                }
                                itemList.Sort();
                            }
                            catch (Exception ex)
                            {
                                // The error entry is added and the loop goes on with the next
                                // subkey.
                                itemList.Add("[ERROR_OBTAINING_LIST_OF_INSTALLED_APPLICATIONS] [ " + ex.Message + "]");
                            }
                        }
                    }
                    return itemList;
                }
            }
        }

        #endregion
    }

    #endregion
}
