using System;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// This interface provides a common interface for debug log wrappers for
    /// the .Net and Java versions
    /// </summary>
    public interface ITalnotixLogManager
    {
        /// <summary>
        /// Logs a message
        /// </summary>
        /// <param name="level">Log level</param>
        /// <param name="msg">Message to log</param>
        void Log(TalnotixLogLevel level, string msg);

        /// <summary>
        /// Logs an exception message and also of what caused it
        /// </summary>
        /// <param name="msg">optional message</param>
        /// <param name="exc">exception object</param>
        void LogException(string msg, Exception exc);
    }
}
