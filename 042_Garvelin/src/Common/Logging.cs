using System;
using System.IO;
using Garvelin.Components.Common;

namespace Garvelin.Common
{
    /// <summary>
    /// The program's log. Each entry is one line (plus any exception text) appended to log.txt in
    /// the user's local data folder, which is where the log upload reads it back from.
    /// Extra arguments fill the message's {0}, {1}... placeholders; a message without
    /// placeholders gets them appended in brackets.
    /// </summary>
    public class Logging : ITalnotixLogManager
    {
        private static readonly Logging s_instance = new Logging();
        private readonly object _fileLock = new object();

        private Logging()
        {
        }

        [NotNull]
        public static Logging Instance
        {
            get { return s_instance; }
        }

        /// <summary>
        /// The user's local data folder, which holds the log file.
        /// </summary>
        [NotNull]
        public static string HomeFolder
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData); }
        }

        [NotNull]
        public string LogFilePath
        {
            get { return Path.Combine(HomeFolder, "log.txt"); }
        }

        public void LogError(string message, params object[] args)
        {
            Write(LogLevel.Error, Format(message, args), null);
        }

        public void LogError(string message, Exception exception, params object[] args)
        {
            Write(LogLevel.Error, Format(message, args), exception);
        }

        public void LogInformation(string message, params object[] args)
        {
            Write(LogLevel.Information, Format(message, args), null);
        }

        public void LogVerbose(string message, params object[] args)
        {
            Write(LogLevel.Verbose, Format(message, args), null);
        }

        /// <summary>
        /// Logs the message with the managed heap size and the process working set.
        /// </summary>
        public void LogMemory(string message, params object[] args)
        {
            Write(LogLevel.Information, string.Format("{0} (managed memory {1:N0} KB, working set {2:N0} KB)",
                Format(message, args), GC.GetTotalMemory(false) / 1024, Environment.WorkingSet / 1024), null);
        }

        public void LogException(string msg, Exception exc)
        {
            Write(LogLevel.Error, msg, exc);
        }

        public void Log(TalnotixLogLevel level, string msg)
        {
            switch (level)
            {
                case TalnotixLogLevel.Debug:
                    Write(LogLevel.Debug, msg, null);
                    break;
                case TalnotixLogLevel.Warn:
                    Write(LogLevel.Warning, msg, null);
                    break;
                case TalnotixLogLevel.Error:
                    Write(LogLevel.Error, msg, null);
                    break;
                default:
                    Write(LogLevel.Information, msg, null);
                    break;
            }
        }

        /// <summary>
        /// Removes the log file (after it has been uploaded); the next entry starts a new one.
        /// </summary>
        public void DeleteLogFile()
        {
            lock (_fileLock)
            {
                if (File.Exists(LogFilePath))
                    File.Delete(LogFilePath);
            }
        }

        private static string Format(string message, object[] args)
        {
            if (args == null || args.Length == 0)
                return message;
            if (message != null && message.Contains("{0"))
            {
                try
                {
                    return string.Format(message, args);
                }
                catch (FormatException)
                {
                }
            }
            return message + " [" + string.Join(", ", args) + "]";
        }

        /// <summary>
        /// Logging never throws: an entry that cannot be written is dropped.
        /// </summary>
        private void Write(LogLevel level, string message, Exception exception)
        {
            var line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}: {2}{3}", DateTime.Now, level, message,
                exception == null ? string.Empty : Environment.NewLine + exception);
            try
            {
                lock (_fileLock)
                {
                    Directory.CreateDirectory(HomeFolder);
                    File.AppendAllText(LogFilePath, line + Environment.NewLine);
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
