/*
 * Static facade that forwards each log call to whatever ILegacyLoggingInterface has been assigned
 * to Interface.
 */
using System;
using OBBETIX.Standard.RESTServices.Interfaces.LegacyInterface;

namespace OBBETIX.Standard.RESTServices.Logging
{
    public static class LogService
    {
        #region Properties

        /// <summary>
        /// Interface can be set from outside but not read. Until it is set, or while it is null,
        /// every LogService call does nothing because of the null-conditional.
        /// </summary>
        public static ILegacyLoggingInterface Interface { private get; set; }

        #endregion Properties

        #region Methods

        public static void LogError(string message)
        {
            Interface?.LogError(message);
        }

        public static void LogError(string message, Exception ex)
        {
            Interface?.LogError(message, ex);
        }

        public static void LogInformation(string info)
        {
            Interface?.LogInformation(info);
        }

        #endregion Methods
    }
}
