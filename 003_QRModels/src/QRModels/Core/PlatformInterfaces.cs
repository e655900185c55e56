/*
 * Defines the contracts between the shared view models and each platform project. IQREnvironment
 * carries backend base URLs and feature switches, and IQRPlugins bundles the platform's services,
 * commands and callbacks. The smaller interfaces cover device facts and storage, dialogs,
 * UI-thread dispatch, file paths, document conversion and network status. Nothing here has
 * behaviour of its own: LoggingService builds its logger through IQRPlugins, ShoppingCartManager
 * and MCQManager keep their state through IDevice, and ClientServiceBase tags each request with
 * IDevice's machine ID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using QRModels.Infrastructure;
using QRModels.Interfaces;
using ObvoRio.Services;
using QRTypes;
using Serilog;

namespace QRModels.ViewModels
{
    /// <summary>The app's settings: base URLs of the backend and the features switched on.</summary>
    public interface IQREnvironment
    {
        string WebBaseUrl { get; set; }
        /// <summary>
        /// OMService joins "om/" straight onto this value, and ClientServiceBase then appends
        /// method names directly, so the value has to end with a slash for the paths to come out
        /// right.
        /// </summary>
        string ProdBaseUrl { get; set; }
        string AdminBaseUrl { get; set; }
        bool EnableIAP { get; set; }
        bool EnableIAPConsumables { get; set; }
        bool CheckLicence { get; set; }
        bool CheckForUpdate { get; set; }
        string AppName { get; set; }
        string AppID { get; set; }
        string AppVersion { get; set; }
        bool EnableEbooks { get; set; }
        bool EnableMCQ { get; set; }
        bool EnableRules { get; set; }
        bool EnableOM { get; set; }
        bool EnableCL { get; set; }
        bool EnableRF { get; set; }
        bool EnableClarifications { get; set; }
        bool EnableSubjects { get; set; }
        bool CheckConnectivity { get; set; }
        bool EnableLogging { get; set; }
        bool AllowOfflineMode { get; set; }
        bool AllowSessionOnInactiveDevice { get; set; }
    }

    /// <summary>What the platform project hands to the shared view models.</summary>
    public interface IQRPlugins
    {
        string AppName { get; set; }
        string AppID { get; set; }
        string AppVersion { get; set; }
        bool IsConnected { get; }
        Action<IDictionary<string, object>> PushNotificationHandler { get; set; }
        ICommand PromptLogin { get; }
        ICommand PromptUserRegistration { get; set; }
        ICommand PromptProductRegistration { get; }
        IAlert Alert { get; }
        IDocumentHelper DocumentExport { get; }
        IDispatcher Dispatcher { get; }
        IPathProvider FilePathProvider { get; }
        IDevice Device { get; }
        IStorageService Storage { get; }
        ILoggingService Logger { get; }
        IContentCacheService ContentCache { get; }
        IDataServices Services { get; }
        IShoppingCartManager ShoppingCart { get; }
        IConnectivity Connection { get; }
        ICrypto Crypto { get; }
        void QuitApplication();
        void ShowOM(Uri uri, string name);
        /// <summary>
        /// LoggingService takes BasePath from this result and replaces "{Date}" in it with the
        /// day's date as yyyyMMdd to form its LogFileName.
        /// </summary>
        LogConfig GetLogConfiguration();
        ContentStyleOptions GetContentStyleOptions();
        void PersistContentStyleOptions(ContentStyleOptions options);
        /// <summary>
        /// LoggingService passes in a configuration already set to a Debug minimum and calls
        /// CreateLogger on whatever comes back, so sinks or a different level have to be added
        /// here.
        /// </summary>
        LoggerConfiguration ConfigureLogger(LoggerConfiguration config);
        void OnReceivePushNotification(IDictionary<string, object> data);
        IQREnvironment GetEnvConfig();
        Task<string> PurchaseConsumable(ConsumablePurchaseData purchaseData);
        Task<bool> VerifyPurchase(string purchaseID);
        ConsumablePurchaseData GetPurchaseData(string purchaseID);
        bool IsPurchased(string purchaseID);
    }

    public interface IDevice
    {
        Taltevo.CommonTypes.DeviceIdiom GetIdiom();
        string GetPlatform();
        /// <summary>
        /// ClientServiceBase sends this value as the X-Device-ID header. It asks once per service
        /// instance and sends an empty string when this returns null.
        /// </summary>
        string GetMachineID();
        string GetMachineName();
        string GetOSVersion();
        string GetUUID();
        string GetVersion();
        string GetModel();
        string GetManufacturer();
        string GetAppVersion();
        /// <summary>
        /// Store and Get act as a string key-value store. ShoppingCartManager saves carts as JSON
        /// under CART-BOOKS and CART-FORMS, and MCQManager saves favourite question IDs joined by
        /// commas; both treat a null or empty Get result as nothing stored.
        /// </summary>
        void Store(string name, string value);
        string Get(string name);
        string GetAppID();
    }

    public interface IAlert
    {
        void ShortToast(string title, string message);
        void LongToast(string title, string message);
        Task<bool> Confirm(string title, string confirmText, string ok, string cancel);
        string Prompt(string title, string promptText, string buttons);
        bool Prompt2(string title, string promptText, out string result);
        void Error(string title, string message);
        Task<object> Choose(string title, IEnumerable<object> models);
    }

    public interface IDispatcher
    {
        Task BeginInvoke(Delegate action, params object[] args);
        void Invoke(Delegate action, params object[] args);
    }

    public interface IPathProvider
    {
        string GetAppStoragePath(string filename);
        string GetAssetPath();
        string GetCloudbookPath(string uid);
        string GetTempPath(string filename);
    }

    public interface IDocumentHelper
    {
        byte[] DocxToPdf(byte[] docx);
        string GetPasswordFromUser();
        MemoryStream HtmlToPdf(string html, PDFConversionOptions options);
    }

    public interface IConnectivity
    {
        event Action<bool> OnConnectedStatusChanged;
        void Start();
        bool IsConnected();
        Task<bool> CheckConnectivityAsync();
    }
}
