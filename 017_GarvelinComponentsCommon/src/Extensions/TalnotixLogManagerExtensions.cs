using System;
using System.Runtime.CompilerServices;

namespace Garvelin.Components.Common.Extensions
{
    public static class TalnotixLogManagerExtensions
    {
        /// <summary>
        /// The TParentType name and calling member form the prefix, e.g. "Parser.Load: msg".
        /// </summary>
        public static void LogError<TParentType>(
            this ITalnotixLogManager logger,
            string message,
            Exception exception = null,
            [CallerMemberName] string callerMemberName = null)
        {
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
        /// Only exception.Message is kept; stack trace and inner exception are dropped. A null
        /// logger throws.
        /// </summary>
        public static void Log(
            ITalnotixLogManager logger,
            TalnotixLogLevel logLevel,
            string callerName,
            string callerMemberName,
            string message,
            Exception exception)
        {
            message = exception == null ? message : $"{message}, error: {exception.Message}";
            message = $"{callerName}.{callerMemberName}: {message}";
            logger.Log(logLevel, message);
        }
    }
}
