/*
 * Minimal logging sink for errors, errors with an exception, and informational messages;
 * LogService forwards its calls here.
 */
using System;

namespace OBBETIX.Standard.RESTServices.Interfaces.LegacyInterface
{
    public interface ILegacyLoggingInterface
    {
        #region Methods

        void LogError(string message);

        void LogError(string message, Exception ex);

        void LogInformation(string info);

        #endregion Methods
    }
}
