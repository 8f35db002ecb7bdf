/*
 * Extension methods on ITalnotixContext that fetch services, write log lines prefixed with the
 * context's Tag and an optional sub-tag, and check arguments by throwing ArgumentException.
 * Logging goes through GetLogManager and GetLogPrefix, and is dropped silently when the context or
 * its log manager is null. The validation methods never read the context; it is there only so they
 * can be called with extension syntax.
 */
using System;
using System.Diagnostics;

namespace Garvelin.Components.Common.Extensions
{
    public static class TalnotixContextExtensions
    {
        public static ITalnotixLogManager GetLogManager(this ITalnotixContext context)
        {
            return context?.GetService<ITalnotixLogManager>(true);
        }

        public static ITalnotixJsonManager GetJson(this ITalnotixContext context)
        {
            // Unlike its neighbours, this lookup passes false to GetService and has no
            // null-conditional on the context.
            return context.GetService<ITalnotixJsonManager>(false);
        }

        public static ITalnotixNetworkManager GetNetManager(this ITalnotixContext context)
        {
            return context?.GetService<ITalnotixNetworkManager>(true);
        }

        public static ITalnotixAssetManager GetAssetManager(this ITalnotixContext context)
        {
            return context?.GetService<ITalnotixAssetManager>(true);
        }

        public static ITalnotixSettingsManager GetSettingsManager(this ITalnotixContext context)
        {
            return context?.GetService<ITalnotixSettingsManager>(true);
        }

        /// <summary>
        /// Because of Conditional("DEBUG"), calls compiled without the DEBUG symbol are removed
        /// along with their argument expressions; condition adds a runtime skip on top of that.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Debug(this ITalnotixContext context, string msg, string tag = null, bool condition = true)
        {
            if (condition)
            {
                context?.GetLogManager()?.Log(TalnotixLogLevel.Debug, context.GetLogPrefix(tag) + ": " + msg);
            }
        }

        public static void Info(this ITalnotixContext context, string msg, string tag = null)
        {
            context?.GetLogManager()?.Log(TalnotixLogLevel.Info, context.GetLogPrefix(tag) + ": " + msg);
        }

        public static void Warn(this ITalnotixContext context, string msg, string tag = null)
        {
            context?.GetLogManager()?.Log(TalnotixLogLevel.Warn, context.GetLogPrefix(tag) + ": " + msg);
        }

        public static void Error(this ITalnotixContext context, string msg, Exception exc = null, string tag = null)
        {
            // Writes the prefix, the message, the exception text and its inner exception,
            // separated by spaces. A null exc contributes empty strings.
            context?.GetLogManager()?.Log(
                TalnotixLogLevel.Error,
                context?.GetLogPrefix(tag) + ": " + msg + " " + exc + " " + exc?.InnerException);
        }

        /// <summary>
        /// Overload for a tag without an exception, so a string second argument doesn't have to be
        /// passed by name.
        /// </summary>
        public static void Error(this ITalnotixContext context, string msg, string tag)
        {
            context?.Error(msg, null, tag);
        }

        /// <summary>
        /// Always returns true after logging, so it can sit in a catch filter's when clause without
        /// stopping the catch.
        /// </summary>
        public static bool HandleUnexpected(this ITalnotixContext context, string msg, Exception exc = null, string tag = null)
        {
            context?.Error(msg, exc, tag);
            return true;
        }

        /// <summary>
        /// Throws ArgumentException naming the service type when GetService(true) returns null.
        /// </summary>
        public static TService ValidateService<TService>(this ITalnotixContext context)
        {
            var service = context.GetService<TService>(true);

            if (service == null)
            {
                throw new ArgumentException("requires service: " + typeof(TService).Name);
            }

            return service;
        }

        public static void ValidateParam(this ITalnotixContext context, object obj, string name)
        {
            if (obj == null)
            {
                throw new ArgumentException("requires param: " + name);
            }
        }

        public static void ValidateParamStr(
            this ITalnotixContext context,
            string str,
            string name,
            bool allowWhitespace = false)
        {
            // With allowWhitespace, only null and empty are rejected, so "  " passes; otherwise
            // whitespace-only strings are rejected too.
            if (allowWhitespace)
            {
                if (string.IsNullOrEmpty(str))
                {
                    throw new ArgumentException("requires param: " + name);
                }
            }
            else
            {
                if (string.IsNullOrWhiteSpace(str))
                {
                    throw new ArgumentException("requires non-blank param: " + name);
                }
            }
        }

        /// <summary>
        /// Bounds are inclusive, and the defaults reject only negatives: value -1 with name "count"
        /// throws "requires param: count &gt;= 0".
        /// </summary>
        public static void ValidateParam(this ITalnotixContext context, int value, string name, int min = 0,
            int max = Int32.MaxValue)
        {
            if (value < min)
            {
                throw new ArgumentException($"requires param: {name} >= {min}");
            }

            if (value > max)
            {
                throw new ArgumentException($"requires param: {name} <= {max}");
            }
        }

        /// <summary>
        /// Null is always rejected, and an empty array is rejected unless allowEmpty is set. The
        /// byte[] overload below applies the same rules.
        /// </summary>
        public static void ValidateParam(this ITalnotixContext context, string[] param, string name,
            bool allowEmpty = false)
        {
            if (param == null)
            {
                throw new ArgumentException("requires param: " + name);
            }

            if (!allowEmpty && param.Length == 0)
            {
                throw new ArgumentException("requires non-empty array param: " + name);
            }
        }

        public static void ValidateParam(this ITalnotixContext context, byte[] param, string name,
            bool allowEmpty = false)
        {
            if (param == null)
            {
                throw new ArgumentException("requires param: " + name);
            }

            if (!allowEmpty && param.Length == 0)
            {
                throw new ArgumentException("requires non-empty array param: " + name);
            }
        }

        private static string GetLogPrefix(this ITalnotixContext context, string tag)
        {
            // Tag "Net" with tag "Sync" gives "Net-Sync"; a null tag gives just "Net".
            return tag == null ? context.Tag : (context.Tag + "-" + tag);
        }
    }
}
