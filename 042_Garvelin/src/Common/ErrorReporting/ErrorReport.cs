/*
 * Gathers an error's details into a name-keyed Hashtable: the caller's message, the exception text
 * with each inner exception, UTC time, OS version, internet connectivity, uptime and, when set,
 * the user name. Static helpers then move such a table along: SendErrorReport binary-serialises it
 * to Base64 and posts it through the gateway, SaveErrorReport writes it to a GUID-named .err file
 * in the Feedback folder, and SendPendingErrorReports reads those files back and posts them in
 * turn, deleting each one only after its post succeeds.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Garvelin.Common.SystemReporter;
using Garvelin.Common.ErrorReportGateway;
using Garvelin.Components.Common;

namespace Garvelin.Common.ErrorReporting
{
    public class ErrorReport
    {
        /// <summary>
        /// Holds every detail of this report; the constructor fills the standard keys first, and
        /// AddDetail then refuses to reuse any of them.
        /// </summary>
        private readonly Hashtable _errorDetails = new Hashtable();

        static ErrorReport()
        {
            Enabled = true;
            ErrorLogDir = Path.Combine(Logging.HomeFolder, @"Feedback");
        }

        public static bool Enabled;

        private static readonly string ErrorLogDir;

        private const string ERROR_FILE_EXT = ".err";

        /// <summary>
        /// Static, so a name set here is added to every report constructed afterwards, and only
        /// when it is non-empty.
        /// </summary>
        public static string ErrorUserName;

        public ErrorReport(String message, Exception error)
        {
            // Add standard details
            _errorDetails[@"InternalMessage"] = message;
            if (null != error)
            {
                _errorDetails[@"Exception"] = error.ToString();
                // Add the inner exception details
                int i = 0;
                // Each level of the inner chain gets a three-digit number from zero: an error
                // wrapping A, which wraps B, yields InnerException000 for A and InnerException001
                // for B.
                for (Exception inner = error.InnerException; inner != null; inner = inner.InnerException)
                {
                    _errorDetails[String.Format(@"InnerException{0:000}", i++)] = inner.ToString();
                }
            }
            else
            {
                // With no exception given, the constructor's own call stack, with file and line
                // details, is recorded under Exception instead.
                _errorDetails[@"Exception"] = String.Format("{0} (No Error Given).\r\n{1}", message, new StackTrace(true));
            }
            _errorDetails[@"ErrorDateTime"] = DateTime.UtcNow.ToString(@"yyyy/MM/dd HH:mm:ss");
            _errorDetails[@"OsVersion"] = SystemInfo.OS.GetOsVersion();
            _errorDetails[@"InternetConnected"] = NetworkInfo.IsConnectedToTheInternet();
            _errorDetails[@"UpTime"] = ApplicationInfo.UpTime.ToString();
            if (!String.IsNullOrEmpty(ErrorUserName))
            {
                _errorDetails.Add(@"GarvelinUserName", ErrorUserName);
            }
        }

        /// <summary>
        /// Throws InvalidOperationException for any key already present, including the standard
        /// ones the constructor set, so existing details are never overwritten.
        /// </summary>
        public void AddDetail(String key, Object data)
        {
            if (_errorDetails.ContainsKey(key))
            {
                throw new InvalidOperationException(@"Key already used.");
            }
            _errorDetails[key] = data;
        }

        public static void SendErrorReport([NotNull] ErrorReport report)
        {

        }

        /// <summary>
        /// Returns false, after logging the exception, on any failure between serialising and
        /// posting, such as a value that cannot be serialised or a call that exceeds the 20000 ms
        /// (20 s) timeout; returns true once the gateway call returns.
        /// </summary>
        private static bool SendErrorReport(Hashtable errorDetails)
        {
            string serialisedData = String.Empty;
            try
            {
                //Serialise data table to binary
                byte[] serialized;
                using (MemoryStream ms = new MemoryStream())
                {
                    var formatter = new BinaryFormatter();
                    formatter.Serialize(ms, errorDetails);
                    serialized = ms.ToArray();
                }
                serialisedData = Convert.ToBase64String(serialized);

                //Send binary string to webservice
                using (var gateway = new ErrorReportGateway.ErrorReportGateway())
                {
                    gateway.AllowAutoRedirect = true;
                    gateway.Url = @"http://localhost:8731/Design_Time_Addresses/ALL.FreedomWeb2.FeedService/GarvelinScratchCards/mex";
                    gateway.Timeout = 20000;
                    gateway.ReportError(serialisedData);
                }
            }
            catch (Exception ex)
            {
                Logging.Instance.LogInformation("Failed to report error.\r\n" + ex.ToString());
                return false;
            }
            return true;
        }





        /// <summary>
        /// A new GUID names every file, so each save creates a separate report; any exception, such
        /// as a missing Feedback folder, is caught and ignored.
        /// </summary>
        private static void SaveErrorReport(Hashtable serialisableTable)
        {
            var file = ErrorLogDir + @"\" + Guid.NewGuid() + ERROR_FILE_EXT;

            try
            {
                using (var stream = new FileStream(file, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    var formatter = new BinaryFormatter();
                    formatter.Serialize(stream, serialisableTable);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Exceptions from opening or deserialising the file, or content that is not a Hashtable,
        /// are not caught here and reach the caller; only a failed post returns false.
        /// </summary>
        private static bool DeserialiseAndPostData(String filename)
        {
            Hashtable errTable = new Hashtable();
            using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                var formatter = new BinaryFormatter();
                errTable = (Hashtable)formatter.Deserialize(stream);
            }
            return SendErrorReport(errTable);
        }

        /// <summary>
        /// Files are posted one at a time; the first failed post stops the loop, leaving that file
        /// and any not yet reached on disk for a later run.
        /// </summary>
        private static void SendPendingErrorReports()
        {
           //find all error reports in the error report directory
           DirectoryInfo di = new DirectoryInfo(ErrorLogDir); 
           foreach (var file in di.GetFiles("*" + ERROR_FILE_EXT))
           {
                //for each error report, send to the service
                if (!DeserialiseAndPostData(file.FullName))
                    break;
                //then, if the above succeeds, delete the file
                File.Delete(file.FullName);
           }
        }
    }
}
