/*
 * Sets up the app as a whole. The static constructor hooks push-notification receive events on
 * every platform except UWP. The instance constructor then subscribes theme, connectivity and
 * global event handlers, builds the dependency-injection container from a per-platform
 * environment, stores it in QR.ServiceProvider, and only after that uses QR.Instance and shows the
 * shell. OnStart runs the startup sequence in the background. When the init-completed event fires,
 * push notifications are initialized again and stage two is fired.
 */
using Microsoft.Extensions.DependencyInjection;
using QRMobile.Infrastructure;
using QRMobile.Styles;
using QRModels.ViewModels;
using ObvoRio.Infrastructure;
using ObvoRio.VMImplememtation;
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using static QRMobile.Views.SettingsPage;

namespace QRMobile
{
    public partial class App : Application
    {
        /// <summary>
        /// Runs once, before the first use of App, so receive events are hooked ahead of the
        /// instance constructor and OnStart.
        /// </summary>
        static App()
        {
            if (Xamarin.Essentials.DeviceInfo.Platform == DevicePlatform.UWP) return;
            PushNotificationManager.Instance.InitReceiveEvents();
        }
        public App()
        {
            RequestedThemeChanged += App_RequestedThemeChanged;

            ThemeManager.LoadTheme();

            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            GlobalEventManager.Instance.OnInitCompleted += Instance_OnInitCompleted;
            GlobalEventManager.Instance.OnUpdateAvailable += Instance_OnUpdateAvailable;

            GlobalEventManager.Instance.DeviceInactive += Instance_DeviceInactive;
            //microsooft dependency ingection
            var serviceCollection = new ServiceCollection();
            // Consumable purchases are enabled only on Android. AppID takes AndroidAppID on
            // Android and iOSAppID on any other platform. AppVersion comes from the platform's
            // IDeviceIdentifier implementation.
            ServiceConfigurator.Configure(serviceCollection,
                new QREnvironment
                {
                    EnableIAP = true,
                    EnableIAPConsumables = (Device.RuntimePlatform == Device.Android),
                    EnableMCQ = true,
                    EnableSubjects = true,
                    EnableEbooks = true,
                    CheckLicence = false, 
                    CheckForUpdate = true,
                    AppID = (Device.RuntimePlatform == Device.Android ? AndroidAppID : iOSAppID),
                    AppVersion = DependencyService.Get<IDeviceIdentifier>().GetAppVersion()
                });
            // The provider is assigned here, before the first QR.Instance access on the next
            // statement.
            QR.ServiceProvider = serviceCollection.BuildServiceProvider();

            // Notifications is a static property initialized before any instance constructor runs,
            // so it is already set when its handler is taken here.
            QR.Instance.Plugins.PushNotificationHandler = Notifications.OnReceivePushNotification;

            InitializeComponent();

            // InitializeComponent runs first so the XAML resources are loaded before the shell is
            // created.
            MainPage = new AppShell();
        }


        private void App_RequestedThemeChanged(object sender, AppThemeChangedEventArgs e)
        {
            // The view model is built only for what its constructor does; the instance itself is
            // thrown away.
            _ = new SettingsViewModel();
            // Dark maps to the dark theme; Light and Unspecified both map to the light theme.
            ThemeManager.ChangeTheme(e.RequestedTheme == OSAppTheme.Dark ? ThemeManager.Theme.Dark : ThemeManager.Theme.Light, true, false);
        }
        QRPluginImpl Plugin { get; set; }
        const string AndroidAppID = "ANDROID_APP_ID_PLACEHOLDER";
        const string iOSAppID = "IOS_APP_ID_PLACEHOLDER";

        private void Instance_DeviceInactive(Taltevo.CommonTypes.DeviceInfo obj)
        {
            var message = "You have logged in from a device that has either been marked inactive or not registered. You can use Mellelix Digital Library from a maximum of 2 devices at a time. Kindly visit our website www.device-portal.example to manage your devices. Until then you will be able to access only basic subsription features on this device.";
            QR.Instance.Alert.Error("Device Inactive", message);
        }

        AppShare _appShare;


        protected override void OnStart()
        {
            // The steps run off the calling thread in a fixed order: share helper, purchase
            // access, push setup, then QR initialization. OnStart returns without waiting for any
            // of them.
            _ = Task.Factory.StartNew(async () =>
              {
                  _appShare = new AppShare();
                  InAppPurchaseManager.Instance.Access();
                  await PushNotificationManager.Instance.Initialize();

                  await QR.Instance.Initialize();
              });
        }
        static string _theme;
        public static string Theme
        {
            get => _theme;
            set
            {
                _theme = value;
                // The match is exact and case-sensitive, so "dark", null or any other string
                // selects Light.
                switch (value)
                {
                    case "Dark":
                        QRMobile.Styles.ThemeManager.ChangeTheme(Styles.ThemeManager.Theme.Dark, true, false);
                        break;

                    default:
                        QRMobile.Styles.ThemeManager.ChangeTheme(Styles.ThemeManager.Theme.Light, true, false);
                        break;
                }

            }
        }

        public static Notifications Notifications { get; set; } = new Notifications();
        /// <summary>
        /// The app-rating action opens only when the user confirms; answering No does nothing.
        /// </summary>
        static async void Instance_OnUpdateAvailable(string version)
        {
            if (await QR.Instance.Alert.Confirm("Update Available", $"A new version {version} is available. Would you like to upgrade?", "Yes", "No"))
            {
                DependencyService.Get<IAppRating>().RateApp();
            }
        }

        async void Instance_OnInitCompleted(int stage)
        {
            await Task.Factory.StartNew(async () =>
            {
                try
                {
                    // IsBusy brackets the push setup. The finally block clears it and fires stage
                    // two whether initialization succeeded or threw, so stage two always follows.
                    QR.Instance.IsBusy = true;
                    await PushNotificationManager.Instance.Initialize();
                }
                catch (Exception ex)
                {
                    QR.Instance.Logger.Error(ex, ex.Message);
                    QR.Instance.Alert.Error("Error", "Initialization error");
                }
                finally
                {
                    QR.Instance.IsBusy = false;
                    await GlobalEventManager.Instance.Fire_InitCompletedStage2();
                }
            });
        }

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
