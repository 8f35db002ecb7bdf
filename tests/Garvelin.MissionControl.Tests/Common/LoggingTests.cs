/*
 * Writes log lines through Logging.Instance, both directly and through ITalnotixLogManager. It
 * then reads the log file under LocalApplicationData and checks each level's prefix, the
 * substituted format arguments and the exception's type and message. Finally it deletes the file.
 */
using System;
using System.IO;
using Garvelin.Common;
using Garvelin.Components.Common;
using Xunit;

namespace Garvelin.MissionControl.Tests.Common
{
    [Collection(BlockingCallsCollection.Name)]
    public class LoggingTests
    {
        [Fact]
        public void LogLinesGoToTheLogFileUntilItIsDeleted()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "log.txt");
            Logging.Instance.LogInformation("Continuing download {0} at {1}", "chart.zip", 42);
            Logging.Instance.LogError("Could not load aircraft", new InvalidDataException("bad file"));
            ((ITalnotixLogManager) Logging.Instance).Log(TalnotixLogLevel.Warn, "through the interface");

            var text = File.ReadAllText(path);
            // Both format arguments are substituted in place of {0} and {1}.
            Assert.Contains("Information: Continuing download chart.zip at 42", text);
            Assert.Contains("Error: Could not load aircraft", text);
            Assert.Contains("InvalidDataException: bad file", text);
            Assert.Contains("Warning: through the interface", text);

            Logging.Instance.DeleteLogFile();
            // DeleteLogFile removes the file from disk.
            Assert.False(File.Exists(path));
        }
    }
}
