/*
 * Holds environment settings: backend base URLs, feature switches and app identity. Most feature
 * switches start true, while the in-app purchase, licence, update-check and offline switches start
 * false. The constructor passes all three built-in base URLs through Rebase, so the QR_SERVER_URL
 * setting can point them at another server.
 */
using OMTypes;
using Taltevo.CommonTypes;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using QRTypes;


namespace QRModels.ViewModels
{
    public class QREnvironment : IQREnvironment
    {
        public string WebBaseUrl { get; set; }
        public string ProdBaseUrl { get; set; }
        public string AdminBaseUrl { get; set; }
        public bool EnableIAP { get; set; }
        public bool EnableIAPConsumables { get; set; }
        public bool CheckLicence { get; set; }
        public bool CheckForUpdate { get; set; }

        public string AppName { get; set; }

        public string AppID { get; set; }

        public string AppVersion { get; set; }

        public bool EnableEbooks { get; set; } = true;

        public bool EnableMCQ { get; set; } = true;

        public bool EnableRules { get; set; } = true;

        public bool EnableOM { get; set; } = true;

        public bool EnableCL { get; set; } = true;

        public bool EnableRF { get; set; } = true;

        public bool EnableClarifications { get; set; } = true;

        public bool EnableSubjects { get; set; } = true;

        public bool CheckConnectivity { get; set; } = true;

        public bool EnableLogging { get; set; } = true;

        public bool AllowOfflineMode { get; set; }

        public bool AllowSessionOnInactiveDevice { get; set; } = true;

        public QREnvironment()
        {
            WebBaseUrl = Rebase("https://www.swamypublishers.example/api/");
            AdminBaseUrl = Rebase("https://admin.swamypublishers.example/api/");
            ProdBaseUrl = Rebase("https://api.swamypublishers.example/api/enews/");
        }

        /// <summary>
        /// The setting QR_SERVER_URL (e.g. http://127.0.0.1:5080/): when set, a backend URL keeps its
        /// path and takes the setting's scheme, host and port; unset, the written URL stands.
        /// </summary>
        public static string Rebase(string url)
        {
            // The setting is read on each call, so a QREnvironment built after the setting changes
            // uses the new value.
            var server = System.Environment.GetEnvironmentVariable("QR_SERVER_URL");
            if (string.IsNullOrWhiteSpace(server)) return url;
            // A setting that is not an absolute URI makes the Uri constructor throw, and the
            // exception propagates out of the QREnvironment constructor.
            var target = new System.Uri(server);
            var source = new System.Uri(url);
            // Path and query come from the source URL. When the setting names no port, Uri.Port
            // gives the scheme default, such as 443 for https, and the result then leaves the port
            // out.
            return new System.UriBuilder(source) { Scheme = target.Scheme, Host = target.Host, Port = target.Port }.Uri.AbsoluteUri;
        }
    }
}
