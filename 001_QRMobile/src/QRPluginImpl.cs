/*
 * Implements the app's plugin interface on Xamarin.Forms. Most services are looked up from the
 * IServiceProvider on every property read, while connectivity, logging, content styling, push
 * notifications and in-app purchases are handled here or passed to singletons. The constructor
 * hooks connectivity changes and, two seconds later, reports the initial network state through
 * GlobalEventManager. Logging setup calls GetLogConfiguration to pick a per-platform folder,
 * prunes old files there, then adds a rolling file sink. Content style options round-trip as JSON
 * under one Preferences key and are adjusted for the current theme on read.
 */
using QRModels;
using QRModels.Infrastructure;
using QRModels.Interfaces;
using QRModels.ViewModels;
using QRMobile.Infrastructure;
using QRMobile.Views;
using QRTypes;
using ObvoRio.Infrastructure;
using ObvoRio.Services;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using QRMobile.Styles;

namespace ObvoRio.VMImplememtation
{
    public class QRPluginImpl : IQRPlugins
    {

        private IDevice _device;

        public IQREnvironment options;

        private IContentCacheService _ContentCache;

        private IDataServices _dataServices;

        private IShoppingCartManager _shoppingCart;
       

        public string AppName { get; set; }

        public string AppID { get; set; }

        public string AppVersion { get; set; }

        /// <summary>
        /// Only full Internet access counts; constrained or local-only access reports false.
        /// </summary>
        public bool IsConnected => Connectivity.NetworkAccess == NetworkAccess.Internet;

        public Action<IDictionary<string, object>> PushNotificationHandler { get; set; }
        private IServiceProvider SP { get; set; }
        private InternetChecker InternetChecker { get; set; }

        /// <summary>
        /// Both registration prompts complete without doing anything.
        /// </summary>
        public ICommand PromptUserRegistration { get; set; } = new QRDelegateCommand(async o =>
        {
            await Task.CompletedTask;
        });
     
        public ICommand PromptProductRegistration { get; } = new QRDelegateCommand(async o =>
        {
            await Task.CompletedTask;

        });

        /// <summary>
        /// With no options given, a fresh QREnvironment is used, which GetEnvConfig later returns.
        /// </summary>
        public QRPluginImpl(IServiceProvider sp, IQREnvironment options = null)
        {
            SP = sp;
            this.options = options == null ? new QREnvironment() : options;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            // This startup report mirrors the change handler's two-second wait, so listeners get
            // an initial state even if connectivity never changes.
            Task.Factory.StartNew(async () => {
                await Task.Delay(2000);
                await  GlobalEventManager.Instance.Fire_OnConnectivityChanged(Connectivity.NetworkAccess == NetworkAccess.Internet);
            });
            this.InternetChecker = new InternetChecker(sp);
        }

        /// <summary>
        /// Leaves SP, options and InternetChecker unset, so the service properties, Connection and
        /// GetEnvConfig depend on the other constructor.
        /// </summary>
        public QRPluginImpl()
        {
        }

        
        public void QuitApplication()
        {
            
        }

        public void ShowOM(Uri uri, string name)
        {
            
        }


        /// <summary>
        /// The state is read after the two-second wait, so each change reports the connectivity
        /// current at that moment rather than the event's own value.
        /// </summary>
        private async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            await Task.Delay(2000);
            await GlobalEventManager.Instance.Fire_OnConnectivityChanged(IsConnected);
        }



        public ICommand PromptLogin
        {
            get
            {
                // A new command is built on each read. It pushes a LoginPage on the UI thread; the
                // page's completion callback pops to the root and then navigates to the absolute
                // home route.
                return new QRDelegateCommand(async o => {

                    await MainThread.InvokeOnMainThreadAsync(async () => {
                        var p = new LoginPage(async () =>
                        {
                            await Shell.Current.Navigation.PopToRootAsync();
                            await Shell.Current.GoToAsync("//home");
                        });
                        await Shell.Current.Navigation.PushAsync(p);
                    });
                });
            }
        }

        /// <summary>
        /// Each of these getters queries the provider anew and yields null when the service is not
        /// registered.
        /// </summary>
        public IAlert Alert => this.SP.GetService(typeof(IAlert)) as IAlert;

        public IDocumentHelper DocumentExport => this.SP.GetService(typeof(IDocumentHelper)) as IDocumentHelper;

        public QRModels.ViewModels.IDispatcher Dispatcher => this.SP.GetService(typeof(QRModels.ViewModels.IDispatcher)) as QRModels.ViewModels.IDispatcher;

        public IPathProvider FilePathProvider => this.SP.GetService(typeof(IPathProvider)) as IPathProvider;

        public IDevice Device => this.SP.GetService(typeof(IDevice)) as IDevice;

        public IStorageService Storage => this.SP.GetService(typeof(IStorageService)) as IStorageService;

        public ILoggingService Logger => this.SP.GetService(typeof(ILoggingService)) as ILoggingService;

        public IContentCacheService ContentCache => this.SP.GetService(typeof(IContentCacheService)) as IContentCacheService;

        public IDataServices Services => this.SP.GetService(typeof(IDataServices)) as IDataServices;

        public IShoppingCartManager ShoppingCart => this.SP.GetService(typeof(IShoppingCartManager)) as IShoppingCartManager;

        /// <summary>
        /// Unlike the others, Connection returns the InternetChecker created once in the
        /// constructor.
        /// </summary>
        public IConnectivity Connection => InternetChecker;

        public ICrypto Crypto => this.SP.GetService(typeof(ICrypto)) as ICrypto;


        public LogConfig GetLogConfiguration()
        {
            LogConfig config = new LogConfig();
            // Each platform stores logs in a different special folder, and the rolling file sink
            // fills in the {Date} token in the file name. Other platforms throw
            // NotSupportedException, which also stops ConfigureLogger.
            switch (Xamarin.Forms.Device.RuntimePlatform)
            {
                case Xamarin.Forms.Device.iOS:
                    config.BasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Resources), "logs", "ayralog-{Date}.txt");
                    break;
                case Xamarin.Forms.Device.Android:
                    config.BasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "logs", "ayralog-{Date}.txt");
                    break;
                case Xamarin.Forms.Device.UWP:
                    config.BasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache), "logs", "ayralog-{Date}.txt");
                    break;
                default:
                    throw new NotSupportedException("Platform not supported");
            }
            // Creating the directory here lets ConfigureLogger enumerate it without failing on
            // first run.
            if (!Directory.Exists(Path.GetDirectoryName(config.BasePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(config.BasePath));
            }

            return config;
        }

        public ContentStyleOptions GetContentStyleOptions()
        {
            var data = Preferences.Get("ContentStyle", string.Empty);
            var options = new ContentStyleOptions();
            if (!string.IsNullOrEmpty(data))
            {
                options = Newtonsoft.Json.JsonConvert.DeserializeObject<ContentStyleOptions>(data);
            }
            // A dark or auto theme overrides the stored colorClass; other themes keep whatever was
            // saved.
            if (ThemeManager.CurrentTheme() == ThemeManager.Theme.Dark)
            {
                options.colorClass = "color-black";
            }
            if (ThemeManager.CurrentTheme() == ThemeManager.Theme.Auto)
            {
                options.colorClass = "color-default";
            }
            return options;
        }

        public void PersistContentStyleOptions(ContentStyleOptions options)
        {
            // Writes under the key that GetContentStyleOptions reads.
            Preferences.Set("ContentStyle", Newtonsoft.Json.JsonConvert.SerializeObject(options));
        }

        public LoggerConfiguration ConfigureLogger(LoggerConfiguration config)
        {
            var logConfig = GetLogConfiguration();
            // here we control the number of files being used.
            var dir = new DirectoryInfo(Path.GetDirectoryName(logConfig.BasePath));
            // Every file in the folder is considered, not only log files. Example: on current UTC
            // day D, a file last written on day D-1 at 23:59 UTC has date D-1, which is <= D-1, so
            // it is deleted.
            foreach (var file in dir.GetFiles())
            {
                // only today's files are retained
                if (file.LastWriteTimeUtc.Date <= DateTime.UtcNow.AddDays(-1).Date)
                {
                    file.Delete();
                }
            }
            // The platform ISeriLogConfig from DependencyService adjusts the configuration before
            // the file sink is added, and the sink itself keeps at most three files.
            var seriLogConfiguration = DependencyService.Get<QRMobile.Infrastructure.ISeriLogConfig>().Configure(config).WriteTo;
            return seriLogConfiguration.RollingFile(logConfig.BasePath,
                outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] {Message}{NewLine}{Exception}",
                retainedFileCountLimit: 3);
        }

        public void OnReceivePushNotification(IDictionary<string, object> data)
        {
            // A missing title or body key leaves null, shown as empty text. No toast appears if
            // IAlert is unregistered, but the handler still receives the raw data.
            data.TryGetValue("title", out var title);
            data.TryGetValue("body", out var body);
            Alert?.LongToast(title?.ToString() ?? string.Empty, body?.ToString() ?? string.Empty);
            PushNotificationHandler?.Invoke(data);
        }

        public IQREnvironment GetEnvConfig()
        {
            return options;
        }
        #region In-App-Purchase
        /// <summary>
        /// The purchase methods forward to the InAppPurchaseManager singleton without added
        /// handling.
        /// </summary>
        public async Task<string> PurchaseConsumable(ConsumablePurchaseData purchaseData)
        {          
            return await InAppPurchaseManager.Instance.PurchaseConsumable(purchaseData);
        }

        public async Task<bool> VerifyPurchase(string purchaseID)
        {            
            return await InAppPurchaseManager.Instance.VerifyPurchase(purchaseID);
        }

        public ConsumablePurchaseData GetPurchaseData(string purchaseID)
        {
            return InAppPurchaseManager.Instance.GetConsumable(purchaseID);
        }

        public bool IsPurchased(string purchaseID)
        {
            return InAppPurchaseManager.Instance.IsPurchased(purchaseID);
        }
        #endregion
    }
}
