/*
 * Checks that asking the context for a tasking service it cannot build throws an ArgumentException
 * naming the service, and that the mock logger receives an error-level message naming both that
 * service and the web-client interface.
 */
using System;
using Garvelin.Components.Common;
using Garvelin.Components.Common.IoC.Unity;
using Garvelin.Components.Network;
using Garvelin.Components.Tasking;
using Moq;
using Unity;
using Xunit;

namespace Garvelin.MissionControl.Tests.IoC
{
    public class TalnotixUnityContextTests
    {
        [Fact]
        public void FailedResolveIsLoggedWithItsCauseBeforeTheContextReportsTheServiceMissing()
        {
            var context = new TalnotixUnityContext();
            var logger = new Mock<ITalnotixLogManager>();
            // The mock logger is registered in the container so that the context's error log
            // reaches it and can be verified afterwards.
            context.IoCProvider.RegisterInstance(logger.Object);
            context.IoCProvider.AddTasking();

            var error = Assert.Throws<ArgumentException>(() => context.GetService<ITaskingService>());

            Assert.Equal("service not present: ITaskingService", error.Message);
            logger.Verify(l => l.Log(TalnotixLogLevel.Error, It.Is<string>(m => m.Contains("cannot resolve ITaskingService") && m.Contains(nameof(IObbetixWebClient)))));
        }
    }
}
