/*
 * Builds the dependency-injection context for Mission Control on a Unity container and returns it
 * ready for use. Create makes the context and publishes it to UIContext. It then registers a
 * lifecycle-events source and runs RegisterServices and ValidateServices in that order, because
 * validation resolves services that exist only once they are registered. Most services are plain
 * type-to-implementation singletons. Those needing arguments the container cannot supply, such as
 * an identifier, a reachability delegate or a 15-second interval, go through the private factory
 * methods at the end. A few already-built singletons are registered again under extra interfaces,
 * so several interfaces share one object.
 */
using System;
using System.Windows.Threading;
using Garvelin.Common;
using Garvelin.Components.AppLocation;
using Garvelin.Components.Authentication;
using Garvelin.Components.Authentication.Services;
using Garvelin.Components.Authentication.Windows;
using Garvelin.Components.Authentication.Windows.Services;
using Garvelin.Components.Audit.Factories;
using Garvelin.Components.Audit.Services;
using Garvelin.Components.Common;
using Garvelin.Components.Common.IoC.Unity;
using Garvelin.Components.Common.Services;
using Garvelin.Components.Common.Timers;
using Garvelin.Components.Microservice;
using Garvelin.Components.Microservice.TokenExchange;
using Garvelin.Components.Microservice.TokenExchange.Services;
using Garvelin.Components.Network;
using Garvelin.Components.Network.Factories;
using Garvelin.Components.Network.Services;
using Garvelin.Components.Notification;
using Garvelin.Components.Secrets;
using Garvelin.Components.Tasking;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.Components.Video;
using Garvelin.Core;
using Garvelin.KML;
using Garvelin.MissionControl.Analytics;
using Garvelin.Windows.UI;
using PRITEDEX.Freedom.Settings;
using Renmeza.ClientServices;
using Renmeza.ServiceInterface;
using Garvelin.Components.Analytics;
using Unity.Resolution;
using Unity;
using Unity.Lifetime;
using ObbetixWebClient = Garvelin.Components.Network.ObbetixWebClient;

namespace Garvelin.MissionControl
{
    /// <summary>
    /// The registration and validation steps are private extension methods on TalnotixUnityContext,
    /// so Create is the only way to run them and the order it sets is the only order used.
    /// </summary>
    internal static class McServiceProvider
    {
        /// <summary>
        /// The returned context already has every service registered and the core ones resolved, so
        /// construction failures in those services throw from Create rather than at their first use
        /// elsewhere.
        /// </summary>
        public static ITalnotixContext Create()
        {
            TalnotixUnityContext context = new TalnotixUnityContext();
            // This special case of calling SetContext must be done before RegisterServices for UIContext to work. Otherwise
            // there will be lots of null ref exceptions if you log in while online
            UIContext.SetContext(context);

            // This is registered before RegisterServices starts resolving services, so anything
            // built during registration that depends on IAppLifecycleEventsSource can find it.
            context.IoCProvider.RegisterInstance<IAppLifecycleEventsSource>(new NullAppLifecycleEventsSource());
            // RegisterServices returns the same context it receives, so its result feeds
            // ValidateServices directly; swapping the two calls would make every GetService in
            // validation fail for lack of a mapping.
            ValidateServices(RegisterServices(context));

            return context;
        }

        /// <summary>
        /// Order matters wherever this method resolves a service itself, as for the JSON, settings
        /// and discovery singletons below: their RegisterSingleton lines must come first, or the
        /// lookup has nothing to build.
        /// </summary>
        private static TalnotixUnityContext RegisterServices(this TalnotixUnityContext context)
        {
            // The context registers itself so that factory delegates such as NetworkManagerFactory
            // can obtain ITalnotixContext from the container.
            context.IoCProvider.RegisterInstance<ITalnotixContext>(context, InstanceLifetime.Singleton);
            // Registering the process-wide Logging.Instance means every ITalnotixLogManager
            // resolved anywhere is that one object, the same one CreateAnalyticsFactory passes in
            // directly.
            context.IoCProvider.RegisterInstance<ITalnotixLogManager>(Logging.Instance, InstanceLifetime.Singleton);
            context.IoCProvider.RegisterSingleton<ITalnotixJsonManager, TalnotixJsonNewton>();
            context.IoCProvider.RegisterSingleton<ITalnotixSettingsManager, SettingsManagerWrapper>();
            context.IoCProvider.RegisterSingleton<IWindowsCurrentTopForm, ParentFormResolver>();
            context.IoCProvider.RegisterSingleton<IOidcServiceFactory, WindowsOidcServiceFactory>();
            context.IoCProvider.RegisterSingleton<IOidcCredentialsStorage, WindowsOidcCredentialsStorage>();
            context.IoCProvider.RegisterSingleton<ILoginModeStorage, WindowsLoginModeStorage>();
            context.IoCProvider.RegisterSingleton<IOAuthController, OAuthController>();
            context.IoCProvider.RegisterSingleton<IWebProxyConfigurator, WindowsProxyConfigurator>();
            context.IoCProvider.RegisterSingleton<IXmlSerialisationService, XmlSerialisationService>();
            context.IoCProvider.RegisterSingleton<IDiscoveryService, DiscoveryService>();
            context.IoCProvider.RegisterSingleton<ITalnotixAssetManager, AssetManagerV2>();
            context.IoCProvider.RegisterSingleton<ITalnotixNotificationManager, NullNotificationManager>();
            context.IoCProvider.RegisterSingleton<INetworkStatusService, ReachabilityWrapper>();
            context.IoCProvider.RegisterSingleton<IRemoteConfigService, RemoteConfigService>();
            context.IoCProvider.RegisterSingleton<IThunderCloudWebClient, OidcThunderCloudWebClient>();
            context.IoCProvider.RegisterSingleton<IAppLocationManager, NullAppLocationManager>();
            context.IoCProvider.RegisterSingleton<IKmlDownloader, KmlDownloader>();
            context.IoCProvider.RegisterSingleton<IIdpAuthTokenExchangeWebService, IdpAuthTokenExchangeWebService>();
            context.IoCProvider.RegisterSingleton<IContinuousAccessEvaluationService, ContinuousAccessEvaluationService>();
            context.IoCProvider.RegisterSingleton<IMsGraphService, MsGraphService>();
            context.IoCProvider.RegisterSingleton<IThunderCloudDemoDataManager, ThunderCloudDemoDataManager>();
            context.IoCProvider.RegisterSingleton<IThunderCloudResFileHandler, ResFileHandlerWrapper>();
            context.IoCProvider.RegisterSingleton<IThunderCloudResFileManager, ThunderCloudResFileManager>();
            context.IoCProvider.RegisterSingleton<IAuditClientFactory, AuditClientFactoryWrapper>();
            context.IoCProvider.RegisterSingleton<IAuditService, AuditService>();
            // TypeLifetime.Singleton here gives one shared DownloadService, the same effect
            // RegisterSingleton has on the lines above.
            context.IoCProvider.RegisterType<IDownloadService, DownloadService>(TypeLifetime.Singleton);
            // Transient lifetime hands every consumer a fresh TimerWrapper, so no two consumers
            // share timer state.
            context.IoCProvider.RegisterType<ITimerWrapper, TimerWrapper>(TypeLifetime.Transient);
            context.IoCProvider.RegisterSingleton<ISecretsService, SecretsService>();

            // Each factory delegate receives the container. With FactoryLifetime.Singleton the
            // delegate runs once, on first resolve, and its result is reused after that.
            context.IoCProvider.RegisterFactory<IAnalyticsFactory>(CreateAnalyticsFactory, FactoryLifetime.Singleton);
            context.IoCProvider.RegisterFactory<ITalnotixNetworkManager>(NetworkManagerFactory, FactoryLifetime.Singleton);
            context.IoCProvider.RegisterFactory<IMainThreadDispatcher>(MainThreadDispatcherFactory, FactoryLifetime.Singleton);
            context.IoCProvider.RegisterFactory<IThunderCloudService>(ThunderCloudServiceFactory, FactoryLifetime.Singleton);
            context.IoCProvider.RegisterFactory<IThunderCloudDownloadManager>(ThunderCloudDownloadManagerFactory, FactoryLifetime.Singleton);
            context.IoCProvider.RegisterFactory<IObbetixWebClient>(WebClientFactory, FactoryLifetime.Singleton);
            // The concrete ObbetixWebClient is a separate singleton from the IObbetixWebClient one. Both
            // factories build identical clients, but resolving by class or by interface gives two
            // different objects.
            context.IoCProvider.RegisterFactory<ObbetixWebClient>(WeatherClientFactory, FactoryLifetime.Singleton);
            // No lifetime is given here; the delegate returns RSVideoManager.Instance on every
            // resolve, so consumers still receive that one object.
            context.IoCProvider.RegisterFactory<IRSVideoManager>(container => RSVideoManager.Instance);
            context.IoCProvider.RegisterFactory<ITaskLauncherService>(TaskLauncherServiceFactory, FactoryLifetime.Singleton);
            context.IoCProvider.RegisterFactory<IKeepNetworkAliveService>(KeepAliveServiceFactory, FactoryLifetime.Singleton);
            context.IoCProvider.RegisterFactory<IHttpClientFactory>(GarvelinHttpFactory, FactoryLifetime.Singleton);
            context.IoCProvider.RegisterFactory<ILoginModeService>(LoginModeServiceFactory, FactoryLifetime.Singleton);

            // Register the already-built JSON singleton under ISerializationService so both
            // interfaces share one instance. The 'as' cast yields null if ITalnotixJsonManager is later
            // mapped to another type, and that null would be registered silently.
            TalnotixJsonNewton serializationService = context.GetService<ITalnotixJsonManager>(false) as TalnotixJsonNewton;
            context.IoCProvider.RegisterInstance<ISerializationService>(serializationService, InstanceLifetime.Singleton);

            // Resolving here fixes the singleton before re-registering it under
            // IOAuthServiceProfileManager, so the settings manager and the profile manager are the
            // same object. Changing the ITalnotixSettingsManager mapping makes the cast null.
            SettingsManagerWrapper settings = context.GetService<ITalnotixSettingsManager>(false) as SettingsManagerWrapper;
            context.IoCProvider.RegisterInstance<IOAuthServiceProfileManager>(settings, InstanceLifetime.Singleton);
            // Resolving the mapped type builds the DiscoveryService singleton. Registering that
            // object as an instance under IDiscoveryService and ITalnotixDiscoveryManager makes
            // both interfaces return it.
            DiscoveryService discoveryService = context.GetService<IDiscoveryService>(false) as DiscoveryService;
            context.IoCProvider.RegisterInstance<IDiscoveryService>(discoveryService, InstanceLifetime.Singleton);
            // The same discovery service serves the asset manager's legacy discovery look-ups.
            context.IoCProvider.RegisterInstance<ITalnotixDiscoveryManager>(discoveryService, InstanceLifetime.Singleton);
            // Tasking registrations are added to the same container after everything above, so
            // they can rely on these mappings being present.
            TaskingModule.AddTasking(context.IoCProvider);

            return context;
        }

        /// <summary>
        /// Resolves a fixed set of services at once so that a broken constructor or dependency
        /// chain throws during Create. Apart from the network manager, the resolved objects are
        /// discarded here, but as singletons they stay cached in the container for later consumers.
        /// </summary>
        private static TalnotixUnityContext ValidateServices(this TalnotixUnityContext context)
        {
			// The direct cast throws InvalidCastException if NetworkManagerFactory ever returns a
			// different ITalnotixNetworkManager implementation. Because the factory is a singleton,
			// this setting holds for every consumer.
			var networkManager = (TalnotixNetworkManager)context.GetService<ITalnotixNetworkManager>(false);
			networkManager.DebugModule = false; // this reduces excessive logging
            // IMainThreadDispatcher is resolved on the thread running Create at the latest by this
            // line. Its factory reads Dispatcher.CurrentDispatcher, so the dispatcher it binds to
            // belongs to whichever thread first resolves it.
            context.GetService<IMainThreadDispatcher>(false);
            context.GetService<IWindowsCurrentTopForm>(false);
            context.GetService<IOAuthController>(false);
            context.GetService<IThunderCloudWebClient>(false);
            context.GetService<IThunderCloudService>(false);
            context.GetService<IThunderCloudDownloadManager>(false);
            context.GetService<ITalnotixAssetManager>(false);
            context.GetService<ITalnotixNotificationManager>(false);
            context.GetService<IObbetixWebClient>(false);
            context.GetService<IKmlDownloader>(false);
            return context;
        }

        /// <summary>
        /// The reachability delegate reads Reachability2.Instance.IsReachable on each call rather
        /// than capturing a value, so the network manager always sees the current state; the
        /// manager is named "NetMgr".
        /// </summary>
        private static ITalnotixNetworkManager NetworkManagerFactory(IUnityContainer container)
        {
            return new TalnotixNetworkManager(container.Resolve<ITalnotixContext>(),
                                         () => Reachability2.Instance.IsReachable,
                                         null,
                                         "NetMgr");
        }

        private static IMainThreadDispatcher MainThreadDispatcherFactory(IUnityContainer container)
        {
            // Dispatcher.CurrentDispatcher returns the dispatcher of the calling thread, creating
            // one if that thread has none. A first resolve from a worker thread would therefore
            // tie the singleton to that worker.
            return new WindowsMainThreadDispatcher(Dispatcher.CurrentDispatcher, container.Resolve<ITalnotixLogManager>());
        }

        private static IThunderCloudService ThunderCloudServiceFactory(IUnityContainer container)
        {
            // SettingsManager.Identifier is read when the singleton is first built, and that value
            // is kept for the life of the process; later changes to it do not reach this service.
            return new ThunderCloudService(SettingsManager.Identifier,
                                           container.Resolve<IThunderCloudWebClient>(),
                                           container.Resolve<IXmlSerialisationService>(),
                                           container.Resolve<ITalnotixSettingsManager>(),
                                           container.Resolve<ITalnotixLogManager>());
        }

        private static IThunderCloudDownloadManager ThunderCloudDownloadManagerFactory(IUnityContainer container)
        {
            // This factory reads the identifier at first resolve as ThunderCloudServiceFactory
            // does, and it shares the same IThunderCloudWebClient and settings singletons.
            return new ThunderCloudDownloadManager(SettingsManager.Identifier,
                                                   container.Resolve<IThunderCloudWebClient>(),
                                                   container.Resolve<ITalnotixSettingsManager>(),
                                                   container.Resolve<ITalnotixLogManager>());
        }

        private static IObbetixWebClient WebClientFactory(IUnityContainer container)
        {
            return new ObbetixWebClient(container.Resolve<IWebProxyConfigurator>(), container.Resolve<ITalnotixLogManager>(), true);
        }

        private static ObbetixWebClient WeatherClientFactory(IUnityContainer container)
        {
            return new ObbetixWebClient(container.Resolve<IWebProxyConfigurator>(), container.Resolve<ITalnotixLogManager>(), true);
        }

        private static IHttpClientFactory GarvelinHttpFactory(IUnityContainer container)
        {
            // One HttpClientFactory is shared by every consumer, and it logs through the shared
            // log manager.
            return new HttpClientFactory(container.Resolve<ITalnotixLogManager>());
        }

        private static IAnalyticsFactory CreateAnalyticsFactory(IUnityContainer container)
        {
            // The resolved IOAuthController is the singleton registered above, and
            // IDiscoveryService resolves to the DiscoveryService instance registered again in
            // RegisterServices.
            return MissionControlAnalyticsFactory.Default(AnalyticsHelper.AppName, container.Resolve<IOAuthController>(), Logging.Instance, container.Resolve<IDiscoveryService>());
        }

        private static ITaskLauncherService TaskLauncherServiceFactory(IUnityContainer container)
        {
            // The log manager is resolved once and captured by the lambda, so every exception the
            // task launcher reports goes to LogException with its message and exception unchanged.
            var logManager = container.Resolve<ITalnotixLogManager>();

            return new TaskLauncherService(container.Resolve<IMainThreadDispatcher>(), (s, ex) => logManager.LogException(s, ex));
        }

        private static IKeepNetworkAliveService KeepAliveServiceFactory(IUnityContainer container)
        {
            var logger = container.Resolve<ITalnotixLogManager>();

            // The service checks every 15 seconds. Its callbacks send errors to LogException under
            // a fixed message, warnings to Warn level and general messages to Debug level, all
            // through the same log manager.
            var keepNetworkAliveService = new KeepNetworkAliveService(container.Resolve<IOAuthController>(),
                                                                      container.Resolve<INetworkStatusService>(),
                                                                      TimeSpan.FromSeconds(15),
                                                                      logger)
                                          {ResumeOnError = true,
                                           OnError = error => logger.LogException("Error in keep-alive", error),
                                           OnWarning = warning => logger.Log(TalnotixLogLevel.Warn, warning),
                                           OnMessage = message => logger.Log(TalnotixLogLevel.Debug, message),};

            return keepNetworkAliveService;
        }

        private static ILoginModeService LoginModeServiceFactory(IUnityContainer container)
        {
            // LoginModeService receives the IObbetixWebClient singleton, not the separate concrete
            // ObbetixWebClient one. Its IOAuthServiceProfileManager is the SettingsManagerWrapper
            // that also serves ITalnotixSettingsManager.
            return new LoginModeService(container.Resolve<ILoginModeStorage>(),
                                        container.Resolve<IObbetixWebClient>(),
                                        container.Resolve<IOAuthServiceProfileManager>(),
                                        container.Resolve<ITalnotixLogManager>());
        }
    }
}
