using System;
using System.Threading;
using Garvelin.Common;
using Garvelin.Components.Authentication;
using Garvelin.Components.Common;
using Garvelin.Components.Common.IoC.Unity;
using Garvelin.Components.Common.Services;
using Garvelin.Components.Microservice;
using Garvelin.Components.Network;
using Garvelin.Components.Network.Factories;
using Garvelin.Components.Secrets;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.KML;
using Moq;
using Unity;

namespace Garvelin.MissionControl.Tests
{
    /// <summary>
    /// The program's shared service context (UIContext.Actx), set once for the singletons that take
    /// their services from it when first used (DocumentManager, PeerTracker, KmlManager). The
    /// ThunderCloud service runs on the transport the program registers; its server is
    /// <see cref="ServerUrl"/>, which a test points at its listener on 127.0.0.1.
    /// </summary>
    internal static class ClientContext
    {
        private static readonly object s_lock = new object();
        private static readonly Guid s_installationId = new Guid("6f1c2a3b-0000-4000-8000-000000000015");

        public static string ServerUrl { get; set; } = "http://127.0.0.1:9/";

        public static void Ensure()
        {
            lock (s_lock)
            {
                if (UIContext.Actx != null)
                {
                    return;
                }
                var logger = Mock.Of<ITalnotixLogManager>();
                var lifecycle = new Mock<IAppLifecycleEventsSource>();
                lifecycle.Setup(l => l.CurrentState).Returns(AppLifecycleState.Activated);
                var settings = new Mock<ITalnotixSettingsManager>();
                settings.SetupGet(s => s.BaseServerUrl).Returns(() => ServerUrl);
                settings.SetupGet(s => s.HasInternetConnection).Returns(true);
                settings.SetupGet(s => s.Username).Returns("pilot");
                var auth = new Mock<IOAuthController>();
                auth.Setup(a => a.GetOAuthCredentials(It.IsAny<CancellationToken>()))
                    .ReturnsAsync(new OAuthCredentials { AccessToken = "token-1" });
                var webClient = new OidcThunderCloudWebClient(auth.Object, new ObbetixHttpClient(new HttpClientFactory(logger), logger, true), logger);

                var context = new TalnotixUnityContext();
                var ioc = context.IoCProvider;
                ioc.RegisterInstance(lifecycle.Object);
                ioc.RegisterInstance<ISerializationService>(new TalnotixJsonNewton(context));
                ioc.RegisterInstance(settings.Object);
                ioc.RegisterInstance<IThunderCloudWebClient>(webClient);
                ioc.RegisterInstance<IThunderCloudService>(new ThunderCloudService(s_installationId, webClient, new XmlSerialisationService(logger), settings.Object, logger));
                ioc.RegisterInstance<ITaskLauncherService>(new TaskLauncherService(Mock.Of<IMainThreadDispatcher>(), null));
                ioc.RegisterInstance(Mock.Of<INetworkStatusService>());
                ioc.RegisterInstance(new Mock<IKmlDownloader>().Object);
                ioc.RegisterInstance(new Mock<ISecretsService>().Object);
                ioc.RegisterInstance(new Mock<IObbetixWebClient>().Object);
                // the map screen's rain radar and weather find their services through discovery: none is known here
                ioc.RegisterInstance(Mock.Of<IDiscoveryService>());
                UIContext.SetContext(context);
            }
        }

    }
}
