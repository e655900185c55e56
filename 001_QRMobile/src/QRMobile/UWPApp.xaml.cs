/*
 * Sets up the cross-platform application: it loads the theme, subscribes to global lifecycle
 * events, builds a dependency-injection container from a feature-flag environment and publishes it
 * through qr.ServiceProvider, then shows the shell page. OnStart initializes purchases, push
 * notifications and qr.Instance in the background. When initialization is reported complete, push
 * setup runs again under a busy flag and the second init stage is fired. Push receive events are
 * hooked once per type, except on UWP.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading.Tasks;
using QRMobile.Infrastructure;
using ObvoRio.Infrastructure;
using ObvoRio.VMImplememtation;
using ObvoRio.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using qr = ObvoRio.ViewModels.QR;

namespace QRMobile
{
    public partial class UWPApp : Application
    {
        private const string AndroidAppID = "ANDROID_APP_ID";
        private const string iOSAppID = "IOS_APP_ID";
        AppShare appShare;

        /// <summary>
        /// Backing field returned by the Theme getter.
        /// </summary>
        private static string _theme;
        public static string Theme
        {
            get => _theme;
            set
            {
                // Only the exact string "Dark" selects the dark theme; any other value, including
                // null, falls back to light.
                if (value == "Dark")
                    Styles.ThemeManager.ChangeTheme(Styles.ThemeManager.Theme.Dark, true, false);
                else
                    Styles.ThemeManager.ChangeTheme(Styles.ThemeManager.Theme.Light, true, false);
            }
        }

        /// <summary>
        /// Static, so the handler registered with the plugin in the constructor belongs to one
        /// shared instance.
        /// </summary>
        public static Notifications Notifications { get; set; } = new Notifications();

        /// <summary>
        /// Runs once before the type is first used; on UWP it returns early, so push receive events
        /// are never hooked there.
        /// </summary>
        static UWPApp()
        {
            if (DeviceInfo.Platform == DevicePlatform.UWP)
                return;

            PushNotificationManager.Instance.InitReceiveEvents();
        }

        QRPluginImpl plugin { get; set; }
        public UWPApp()
        {
            // Loaded before InitializeComponent and before the shell page is created.
            Styles.ThemeManager.LoadTheme();

            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            // These subscribe to a singleton, so each handler runs on this application instance
            // whenever the event fires.
            GlobalEventManager.Instance.OnInitCompleted += Instance_OnInitCompleted;
            GlobalEventManager.Instance.OnUpdateAvailable += Instance_OnUpdateAvailable;
            GlobalEventManager.Instance.DeviceInactive += Instance_DeviceInactive;

            var serviceCollection = new Microsoft.Extensions.DependencyInjection.ServiceCollection();
            // Licence checking is off and update checking is on; every platform other than Android
            // gets the iOS app ID.
            ServiceConfigurator.Configure(serviceCollection, new QRModels.ViewModels.QREnvironment
            {
                EnableIAP = true,
                EnableMCQ = true,
                EnableSubjects = true,
                EnableEbooks = true,
                CheckLicence = false,
                CheckForUpdate = true,
                AppID = Device.RuntimePlatform == "Android" ? AndroidAppID : iOSAppID,
                AppVersion = DependencyService.Get<IDeviceIdentifier>().GetAppVersion()
            });

            // The provider is built after configuration, so services registered later would not be
            // part of it.
            qr.ServiceProvider = serviceCollection.BuildServiceProvider();

            qr.Instance.Plugins.PushNotificationHandler = Notifications.OnReceivePushNotification;

            InitializeComponent();

            MainPage = new UWPAppShell();
        }

        private void Instance_DeviceInactive(Taltevo.CommonTypes.DeviceInfo obj)
        {
            var messsage = "You have logged in from a device that has either been marked inactive or not registered. " +
                            "You can use Mellelix Digital Library from a maximum of 2 devices at a time. Kindly visit our website www.digital-library.example to manage your devices. " +
                            "Until then you will be able to access only basic subsription features on this device.";

            // Shown every time a DeviceInactive event arrives.
            qr.Instance.Alert.Error("Device Inactive", messsage);
        }

        protected override void OnStart()
        {
            // Runs off the calling thread and is not awaited, so OnStart returns at once; push
            // setup finishes before qr.Instance.Initialize starts.
            Task.Factory.StartNew(async () =>
            {
                appShare = new AppShare();
                InAppPurchaseManager.Instance.Access();
                await PushNotificationManager.Instance.Initialize();
                await qr.Instance.Initialize();
            });
        }

        private async void Instance_OnUpdateAvailable(string version)
        {
            // Choosing "Yes" goes through the rating service's RateApp.
            if (await qr.Instance.Alert.Confirm("Update Available", $"A new version {version} is available. Would you like to upgrade?", "Yes", "No"))
            {
                DependencyService.Get<IAppRating>().RateApp();
            }
        }

        /// <summary>
        /// The stage argument is not read, so every stage runs the same steps.
        /// </summary>
        private async void Instance_OnInitCompleted(int stage)
        {
            await Task.Factory.StartNew(async () =>
            {
                try
                {
                    qr.Instance.IsBusy = true;
                    await PushNotificationManager.Instance.Initialize();
                }
                catch (Exception ex)
                {
                    qr.Instance.Logger.Error(ex, ex.Message);
                    qr.Instance.Alert.Error("Error", "Initialization error");
                }
                finally
                {
                    // Because this is in finally, the busy flag is cleared and stage 2 is fired
                    // even when push initialization threw.
                    qr.Instance.IsBusy = false;

                    await GlobalEventManager.Instance.Fire_InitCompletedStage2();
                }
            });
        }

        /// <summary>
        /// Connectivity changes are subscribed to but currently trigger no action.
        /// </summary>
        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {

        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
