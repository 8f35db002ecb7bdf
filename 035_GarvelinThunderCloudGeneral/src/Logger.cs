/*
 * Writes timestamped lines to a text file. Each public call opens the file, writes through one of
 * the private formatting helpers, and closes it again, so no handle is held between calls and
 * every call uses the append flag given to the constructor. Failures while writing are caught
 * inside each method instead of reaching the caller.
 */
using System;
using System.IO;

namespace Garvelin.ThunderCloud.General
{
    public class Logger
    {
        private string _filename;
        /// <summary>
        /// When false, each call overwrites the file, so the file holds only the output of the
        /// latest call.
        /// </summary>
        private bool _append;

        public Logger(string filename, bool append)
        {
            _filename = filename;
            _append = append;
        }

        // Using x3 statements for compatibility - can put into a single multi-dimensional parameter with C# 7
        public void Log(string data)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(_filename, _append))
                {
                    LogInternal(sw, data);
                    sw.Flush();
                    sw.Close();
                }
            }
            catch (Exception)
            { }
        }

        public void Log(string name, string value)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(_filename, _append))
                {
                    LogInternal(sw, name, value);
                    sw.Flush();
                    sw.Close();
                }
            }
            catch(Exception)
            { }
        }

        public void LogFormat(string format, params object[] param)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(_filename, _append))
                {
                    LogFormatInternal(sw, format, param);
                    sw.Flush();
                    sw.Close();
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Type, message and stack trace go on three separate lines; only the message of the first
        /// inner exception follows, and deeper inner exceptions are not written.
        /// </summary>
        public void Log(Exception e)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(_filename, _append))
                {
                    LogInternal(sw, e.GetType().ToString());
                    LogInternal(sw, e.Message);
                    LogInternal(sw, e.StackTrace);
                    if (e.InnerException != null)
                    {
                        LogInternal(sw, "Inner Exception", e.InnerException.Message);
                    }

                    sw.Flush();
                    sw.Close();
                }
            }
            catch(Exception exception)
            {
                // Unlike the other overloads, a failure here is reported to the console instead of
                // being dropped silently.
                System.Console.WriteLine(exception);
            }
        }

        private void LogInternal(StreamWriter sw, string data)
        {
            // "G" formats the local time as a general date and long time in the current culture.
            sw.WriteLine("{0} - {1}", DateTime.Now.ToString("G"), data);
        }

        private void LogInternal(StreamWriter sw, string name, string value)
        {
            sw.WriteLine("{0} - {1} = '{2}'", DateTime.Now.ToString("G"), name, value);
        }

        private void LogFormatInternal(StreamWriter sw, string fmt, params object[] param)
        {
            // this is the only way to do this with late binding - PARAMS (sigh)
            sw.WriteLine(DateTime.Now.ToString("G") + " - " + fmt, param);
        }
    }
}
