using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Garvelin.Common;
using Garvelin.Components.Authentication;
using Garvelin.Components.Common;
using Garvelin.Components.Microservice.TokenExchange;
using Garvelin.Components.Secrets;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.Components.ThunderCloud.Client.SubscriptionInfo;
using Garvelin.Core;
using Garvelin.KML;
using Garvelin.ThunderCloud.Client.Whiteboard;
using PRITEDEX.Freedom.Connection;
using PRITEDEX.Freedom.Desktop.UI;
using PRITEDEX.Freedom.Settings;

namespace Garvelin.MissionControl
{
    internal static class Program
    {
        /// <summary>
        /// Builds the service container, shows the splash screen (first run: the language choice),
        /// then the main window, beside which the background work starts.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // Read when NetworkSettings is first touched: the server configurations of this product.
            ApplicationMode.Product = Product.MissionControl;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += OnThreadException;
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

            // Images, icons and sounds are read relative to the program's folder.
            Environment.CurrentDirectory = SystemSettings.Current.ApplicationDirectory;

            // The settings shipped beside the program (its servers) are the user's until changed.
            CopyMissingSettings();

            // The SQLite stores that are missing are created from their schema.
            DataStoreSchema.CreateMissingStores();

            // The container must be built on the UI thread: it binds the main-thread dispatcher.
            McServiceProvider.Create();

            using (var splash = new SplashScreen())
            {
                splash.ShowDialog();
            }

            // With live services on, the whiteboard (group chat and shared drawing) connects
            // before the map, which takes it from WhiteboardClient.Instance.
            if (!SettingsManager.DisableNetworkTraffic)
            {
                new WhiteboardClient(SettingsManager.LiveServicesServerIp, SettingsManager.MapAnnotationsPort, SettingsManager.UseSsl, SettingsManager.ThunderCloudUserId, true);
            }

            var mainForm = new GarvelinMainForm();
            mainForm.Shown += (sender, e) => StartBackgroundWork(mainForm);
            Application.Run(mainForm);
        }

        /// <summary>
        /// Copies each settings file of the program's Settings folder that the user's settings
        /// folder does not have yet.
        /// </summary>
        internal static void CopyMissingSettings()
        {
            var shipped = Path.Combine(SystemSettings.Current.ApplicationDirectory, "Settings");
            foreach (var file in Directory.GetFiles(shipped, "*.xml"))
            {
                var target = Path.Combine(SystemSettings.Current.SettingsDirectory, Path.GetFileName(file));
                if (!File.Exists(target))
                    File.Copy(file, target);
            }
        }

        /// <summary>
        /// The work beside the main window: the secrets are fetched, the news shown if the user
        /// asked for it at start-up, and the user signed in. Once signed in, the session is kept
        /// alive, its access evaluated, the KML hosts listed, the overlays loaded and its
        /// notifications received. Where the sign-in fails (no server) it is logged and the program
        /// works offline. Once signed in, the user is validated and the documents may sync.
        /// </summary>
        private static async void StartBackgroundWork(GarvelinMainForm mainForm)
        {
            var context = UIContext.Actx;
            context.GetService<ISecretsService>().Prepare();

            if (DesktopSettings.Current.ShowNewsAtStartup)
            {
                new GarvelinHttpNewsForm().Show(mainForm);
            }

            var oAuthController = context.GetService<IOAuthController>();
            IOAuthCredentials credentials;
            try
            {
                credentials = await Task.Run(() => oAuthController.GetOAuthCredentials(CancellationToken.None));
            }
            catch (Exception ex)
            {
                Logging.Instance.LogException("Sign-in failed, working offline", ex);
                return;
            }

            if (string.IsNullOrEmpty(credentials?.AccessToken))
                return;

            Logging.Instance.LogInformation("Signed in as " + credentials.Username + ", token obtained");
            var settings = context.GetService<ITalnotixSettingsManager>();
            var validation = await Task.Run(() => context.GetService<IThunderCloudService>().GetUserSubscriptions());
            StoreValidatedUser(validation, settings);
            DocumentManager.Instance.UserLoggedIn = true;

            context.GetService<IKeepNetworkAliveService>().Start();
            // The KML downloads' host list comes from discovery, which answers once signed in; the
            // overlays load once the secrets are in.
            context.GetService<IKmlDownloader>().Prepare();
            KmlManager.Instance.ReloadAll();

            // A revoked session signs the user out; a failed access check asks for a new sign-in.
            var accessEvaluation = context.GetService<IContinuousAccessEvaluationService>();
            accessEvaluation.TokenRevoked += (sender, e) => oAuthController.ResetOAuthCredentials(CancellationToken.None);
            accessEvaluation.LoginRequired += async (sender, e) =>
            {
                await oAuthController.ResetOAuthCredentials(CancellationToken.None);
                await oAuthController.GetOAuthCredentials(CancellationToken.None);
            };
            accessEvaluation.StartPolling();

            context.GetService<ITalnotixNotificationManager>().EnsureInit(settings.OperationId.ToString(), settings.UserUid.ToString(),
                settings.OrganisationId.ToString(), mainForm.ToastProvider);

            mainForm.UpdateUserInfo();
        }

        /// <summary>
        /// Stores the user's ids that the validation answered where the program reads them (the
        /// live-comms clients take the user id when they are created: from the next start where
        /// they were created before). Its subscriptions are not taken. An answer with an error
        /// leaves the stored ids as they were.
        /// </summary>
        internal static void StoreValidatedUser(UserSubscriptions validation, ITalnotixSettingsManager settings)
        {
            if (!string.IsNullOrEmpty(validation.Error))
                return;

            // The user id first: a new user id resets the group id.
            SettingsManager.ThunderCloudUserId = validation.UserId;
            SettingsManager.ThunderCloudUserUid = validation.UserUid;
            SettingsManager.ThunderCloudOrganisationId = validation.OrganisationId;
            SettingsManager.ThunderCloudGroupId = validation.GroupId;
            SettingsManager.ThunderCloudGroupUid = validation.GroupUid;
            SettingsManager.ThunderCloudGroupName = validation.GroupName;
            SettingsManager.ThunderCloudSupergroupId = validation.SupergroupId;
            settings.OperationId = int.TryParse(validation.OperationId, out var operationId) ? operationId : 0;
            settings.OperationUid = Guid.TryParse(validation.OperationUid, out var operationUid) ? operationUid : Guid.Empty;
            SettingsManager.ThunderCloudUserValidated = true;
        }

        private static void OnThreadException(object sender, ThreadExceptionEventArgs e)
        {
            Logging.Instance.LogException("Unhandled exception on the UI thread", e.Exception);
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Logging.Instance.LogException("Unhandled exception", e.ExceptionObject as Exception);
        }
    }
}
