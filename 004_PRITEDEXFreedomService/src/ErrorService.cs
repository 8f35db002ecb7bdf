/*
 * Process-wide error handler reached through a single static Instance. HandleException routes
 * terminating exceptions to the application handler and the rest to the thread handler. The
 * application handler resets the loaded route id, then logs the error and memory use. Errors
 * raised while logging are swallowed in both paths.
 */
using System;
using PRITEDEX.Freedom.Settings;

namespace PRITEDEX.Freedom.Service
{
    public class ErrorService
    {
        private ErrorService()
        {
        }

        #region Singletons

        public static ErrorService Instance = new ErrorService();

        #endregion

        public void HandleApplicationException(Exception e)
        {
            // Runs outside the try, so an exception from the settings escapes the handler.
            DeviceSettings.Current.LoadedRouteId = -1;

            var loggingStage = 0;

            try
            {
                var logging = Garvelin.Common.Logging.Instance;
                var logStage = 0;
                logging.LogError("Application threw exception...", e, logStage);
                logging.LogMemory("Memory at crash", logStage);
                loggingStage = 1;
                var errorStage = 0;
                try
                {
                    errorStage++;
                }
                catch (Exception ex)
                {
                    logging.LogError("Failed to log verbose information...", ex, logStage);
                    logging.LogVerbose(String.Format("Verbose Logging Stage {0}", errorStage), logStage);
                }

                try
                {
                    logging.LogInformation("Disposing language data...", logStage);
                }catch(TypeLoadException)
                {
                    Garvelin.Common.Logging.Instance.LogError("Languages not initialised...", logStage);
                }catch(Exception ex)
                {
                    logging.LogError("Error disposing language data...", ex, logStage);
                }
                loggingStage = 2;
            }
            catch (Exception x)
            {
                // A failure in the first two log calls leaves loggingStage at 0 and is swallowed
                // without any log entry.
                if(loggingStage!=0) Garvelin.Common.Logging.Instance.LogError("Unable to handle error...", x);
            }
        }

        /// <summary>
        /// Swallows every exception, so logging problems never reach the crashing thread.
        /// </summary>
        public void HandleThreadException(Exception e)
        {
            try
            {
                var logging = Garvelin.Common.Logging.Instance;
                logging.LogError("Thread threw exception...", e, 0);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// ExceptionObject is cast with as, so a thrown object that is not an Exception reaches the
        /// handlers as null.
        /// </summary>
        public void HandleException(object sender, System.UnhandledExceptionEventArgs e)
        {
            if (e.IsTerminating)
            {
                HandleApplicationException(e.ExceptionObject as Exception);
            }
            else
            {
                HandleThreadException(e.ExceptionObject as Exception);
            }
        }
    }
}
