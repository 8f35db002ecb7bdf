/*
 * Logging helpers that prefix each message with the generic type's name and with the calling
 * member's name, which CallerMemberName fills in. Each helper sends the message to an
 * ITalnotixLogManager at its own level. All four public methods pass their arguments to Log, which
 * builds the final string.
 */
using Talnotix.Core;
using System;
using System.Runtime.CompilerServices;

namespace OBBETIX.Standard.RESTServices.Extensions
{
    public static class TalnotixLogManagerExtensions
    {
        #region Methods

        public static void LogError<TParentType>(this ITalnotixLogManager logger, string message, Exception exception = null, [CallerMemberName] string callerMemberName = null)
        {
            Log(logger, TalnotixLogLevel.Error, typeof(TParentType).Name, callerMemberName, message, exception);
        }

        public static void LogInformation<TParentType>(this ITalnotixLogManager logger, string message, Exception exception = null, [CallerMemberName] string callerMemberName = null)
        {
            Log(logger, TalnotixLogLevel.Info, typeof(TParentType).Name, callerMemberName, message, exception);
        }

        public static void LogDebug<TParentType>(this ITalnotixLogManager logger, string message, Exception exception = null, [CallerMemberName] string callerMemberName = null)
        {
            Log(logger, TalnotixLogLevel.Debug, typeof(TParentType).Name, callerMemberName, message, exception);
        }

        public static void LogWarning<TParentType>(this ITalnotixLogManager logger, string message, Exception exception = null, [CallerMemberName] string callerMemberName = null)
        {
            Log(logger, TalnotixLogLevel.Warn, typeof(TParentType).Name, callerMemberName, message, exception);
        }

        /// <summary>
        /// With type Foo, caller Load, message "failed" and an exception whose Message is
        /// "timeout", the result is "Foo.Load: failed, error: timeout". Only the exception's
        /// Message is kept, not its stack trace or inner exception.
        /// </summary>
        private static void Log(ITalnotixLogManager logger, TalnotixLogLevel logLevel, string callerName, string callerMemberName, string message, Exception exception)
        {
            message = exception != null ? $"{message}, error: {exception.Message}" : message;
            message = $"{callerName}.{callerMemberName}: {message}";

            // logger is used without a null check, so a null logger throws NullReferenceException
            // here.
            logger.Log(logLevel, message);
        }

        #endregion
    }
}
