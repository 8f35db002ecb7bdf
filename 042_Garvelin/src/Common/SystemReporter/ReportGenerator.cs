/*
 * Builds a plain-text system report by calling each SystemInfo and NetworkInfo query in turn and
 * appending its result after a fixed-width label, one section per line with CRLF breaks. List
 * results go through ReportTools.GetCommaSeparatedList and then SplitCommaSeparatedList, and they
 * start on the line after their label.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Microsoft.Win32;
using System.Management;

namespace Garvelin.Common.SystemReporter
{
    public static class ReportGenerator
    {
        public static class PrintableReport
        {
            /// <summary>
            /// Creates a full system report with all available relevant details
            /// </summary>
            public static string Create()
            {
                // Most queries catch their own errors and return bracketed error text, so a
                // failure shows up inside the report; the unfiltered GetInstalledApplications call
                // can throw when the Uninstall key cannot be opened, and that exception leaves
                // Create.
                string txt = string.Empty;

                txt = txt + "Error/System Report";
                txt = txt + "\r\n";
                txt = txt + "\r\nOPERATING SYSTEM     " + SystemInfo.OS.GetOsVersion();
                txt = txt + "\r\nINTERNET CONNECTED   " + NetworkInfo.IsConnectedToTheInternet();
                txt = txt + "\r\nMACHINE NAME         " + NetworkInfo.GetLocalHostName();
                txt = txt + "\r\nSYSTEM MEMORY        " + SystemInfo.Hardware.GetAvailableMemory();
                txt = txt + "\r\nC: DISK SIZE         " + SystemInfo.Hardware.GetTotalDiskSize();
                txt = txt + "\r\nC: FREE DISK SPACE   " + SystemInfo.Hardware.GetFreeDiskSpace();
                txt = txt + "\r\nCPU INFORMATION      " + "\r\n" + ReportTools.SplitCommaSeparatedList(ReportTools.GetCommaSeparatedList(SystemInfo.Hardware.GetProcessorInformation()));
                txt = txt + "\r\nCURRENT PROCESSES    " + "\r\n" + ReportTools.SplitCommaSeparatedList(ReportTools.GetCommaSeparatedList(SystemInfo.OS.GetActiveProcesses()));
                txt = txt + "\r\nIP ADDRESSES         " + "\r\n" + ReportTools.SplitCommaSeparatedList(ReportTools.GetCommaSeparatedList(NetworkInfo.GetLocalIPAddressList()));
                txt = txt + "\r\nPRINTERS             " + "\r\n" + ReportTools.SplitCommaSeparatedList(ReportTools.GetCommaSeparatedList(SystemInfo.Hardware.GetAvailablePrinters()));
                // These two calls differ only in the Security Center namespace they query,
                // SecurityCenter and SecurityCenter2.
                txt = txt + "\r\nREG. WIN XP AV APPS  " + "\r\n" + ReportTools.SplitCommaSeparatedList(ReportTools.GetCommaSeparatedList(SystemInfo.FileSystem.GetAntiVirusSoftware(WindowsPlatform.WinXP)));
                txt = txt + "\r\nREG. WIN 7 AV APPS   " + "\r\n" + ReportTools.SplitCommaSeparatedList(ReportTools.GetCommaSeparatedList(SystemInfo.FileSystem.GetAntiVirusSoftware(WindowsPlatform.Win7)));
                txt = txt + "\r\nALL REG. INSTALLS    " + "\r\n" + ReportTools.SplitCommaSeparatedList(ReportTools.GetCommaSeparatedList(SystemInfo.FileSystem.GetInstalledApplications()));


                return txt;
            }
        }
    }
}
