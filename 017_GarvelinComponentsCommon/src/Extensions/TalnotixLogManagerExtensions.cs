/*
 * Logging shortcuts on ITalnotixLogManager that prefix messages with a caller name and member.
 * Generic overloads take the name from the TParentType argument and sender overloads take it from
 * the sender's runtime type; both funnel into Log. The message-only overloads pass the text
 * straight to the manager. When the callerMemberName argument is omitted, the compiler fills it
 * with the calling member's name.
 */
using System;
using System.Runtime.CompilerServices;

namespace Garvelin.Components.Common.Extensions
{
    public static class TalnotixLogManagerExtensions
    {
        /// <summary>
        /// callerMemberName is normally omitted; passing a value replaces the compiler-supplied
        /// member name.
        /// </summary>
        public static void LogError<TParentType>(
            this ITalnotixLogManager logger,
            string message,
            Exception exception = null,
            [CallerMemberName] string callerMemberName = null)
        {
            // Inside a method Run, LogError<Worker>("failed", ex) writes "Worker.Run: failed,
            // error: " followed by ex.Message.
            Log(logger, TalnotixLogLevel.Error, typeof(TParentType).Name, callerMemberName, message, exception);
        }

        public static void LogInformation<TParentType>(
            this ITalnotixLogManager logger,
            string message,
            Exception exception = null,
            [CallerMemberName] string callerMemberName = null)
        {
            Log(logger, TalnotixLogLevel.Info, typeof(TParentType).Name, callerMemberName, message, exception);
        }

        public static void LogDebug<TParentType>(
            this ITalnotixLogManager logger,
            string message,
            Exception exception = null,
            [CallerMemberName] string callerMemberName = null)
        {
            Log(logger, TalnotixLogLevel.Debug, typeof(TParentType).Name, callerMemberName, message, exception);
        }

        public static void LogWarning<TParentType>(
            this ITalnotixLogManager logger,
            string message,
            Exception exception = null,
            [CallerMemberName] string callerMemberName = null)
        {
            Log(logger, TalnotixLogLevel.Warn, typeof(TParentType).Name, callerMemberName, message, exception);
        }

        /// <summary>
        /// The sender's type name and the member form the prefix, e.g. "OAuthController.Reset: msg".
        /// </summary>
        public static void LogError(this ITalnotixLogManager logger, object sender, string message,
            Exception exception, [CallerMemberName] string callerMemberName = null)
        {
            // The exception parameter has no default in these sender overloads, so callers pass
            // null explicitly. A null sender leaves the type name empty, giving ".Member:
            // message".
            Log(logger, TalnotixLogLevel.Error, sender?.GetType().Name, callerMemberName, message, exception);
        }

        public static void LogInformation(this ITalnotixLogManager logger, object sender, string message,
            Exception exception, [CallerMemberName] string callerMemberName = null)
        {
            Log(logger, TalnotixLogLevel.Info, sender?.GetType().Name, callerMemberName, message, exception);
        }

        public static void LogDebug(this ITalnotixLogManager logger, object sender, string message,
            Exception exception, [CallerMemberName] string callerMemberName = null)
        {
            Log(logger, TalnotixLogLevel.Debug, sender?.GetType().Name, callerMemberName, message, exception);
        }

        /// <summary>
        /// The message is logged as it is, without a prefix.
        /// </summary>
        public static void LogError(this ITalnotixLogManager logger, string message)
        {
            logger.Log(TalnotixLogLevel.Error, message);
        }

        public static void LogInformation(this ITalnotixLogManager logger, string message)
        {
            logger.Log(TalnotixLogLevel.Info, message);
        }

        public static void LogDebug(this ITalnotixLogManager logger, string message)
        {
            logger.Log(TalnotixLogLevel.Debug, message);
        }

        public static void Log(
            this ITalnotixLogManager logger,
            TalnotixLogLevel logLevel,
            string callerName,
            string callerMemberName,
            string message,
            Exception exception)
        {
            // Only the exception's Message is appended, not its type, stack trace or inner
            // exception.
            message = exception == null ? message : $"{message}, error: {exception.Message}";
            // The prefix is added after the error text, so it always leads the line. With a null
            // callerName or member, the dot and colon still appear.
            message = $"{callerName}.{callerMemberName}: {message}";
            logger.Log(logLevel, message);
        }
    }
}
