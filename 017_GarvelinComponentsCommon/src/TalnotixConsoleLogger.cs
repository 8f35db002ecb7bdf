/*
 * Writes log messages to standard output with a level prefix, as an ITalnotixLogManager. Debug,
 * Info, Warn and Error each get a prefix padded to the same width so the message text lines up;
 * any other level writes nothing.
 */
using System;

namespace Garvelin.Components.Common
{
    //Debug, Info, Warn, Error, Fatal
    public class TalnotixConsoleLogger : ITalnotixLogManager
    {
        private ITalnotixContext _actx;
        public TalnotixConsoleLogger(ITalnotixContext actx)
        {
            // A null context is rejected with ArgumentException at construction.
            _actx = actx ?? throw new ArgumentException();
        }

        public void Log(TalnotixLogLevel level, string msg)
        {
            switch (level)
            {
                // Placed first but still runs only for unmatched levels, returning without output.
                default:
                    {
                        return;
                    }
                case TalnotixLogLevel.Debug:
                    {
                        System.Console.WriteLine("DEBUG: " + msg);
                        return;
                    }
                case TalnotixLogLevel.Info:
                    {
                        System.Console.WriteLine("Info:  " + msg);
                        return;
                    }
                case TalnotixLogLevel.Warn:
                    {
                        System.Console.WriteLine("WARN:  " + msg);
                        return;
                    }
                case TalnotixLogLevel.Error:
                    {
                        System.Console.WriteLine("ERROR: " + msg);
                        return;
                    }
            }
        }
        public void LogException(string msg, Exception exc)
        {
            // Appends only the stack trace after the text, not exc.Message.
            System.Console.WriteLine("ERROR: " + msg + " " + exc.StackTrace);
        }
    }
}
