// Stand-in for Xamarin.Essentials: the device APIs the app calls, on the console host. Preferences are
// kept in a file under FileSystem.AppDataDirectory (QR_APP_DATA, or a folder under the user's home);
// the network is always there; Browser, Launcher, Share, Email and Clipboard print what they were asked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("QR_APP_DATA");
                if (string.IsNullOrWhiteSpace(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".qrmobile");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string CacheDirectory
        {
            get
            {
                var dir = Path.Combine(AppDataDirectory, "cache");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }

    public static class Preferences
    {
        static readonly object Sync = new object();

        static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        static Dictionary<string, string> Load()
            => File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

        /// <summary>
        /// Each value is kept as its own JSON text inside one JSON object in a file, and the whole
        /// file is read again on every Get and rewritten on every Set, where Xamarin.Essentials
        /// uses the platform's preference store.
        /// </summary>
        static T Read<T>(string key, T defaultValue)
        {
            lock (Sync)
                return Load().TryGetValue(key, out var text) ? JsonConvert.DeserializeObject<T>(text) : defaultValue;
        }

        static void Write<T>(string key, T value)
        {
            lock (Sync)
            {
                var all = Load();
                all[key] = JsonConvert.SerializeObject(value);
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(all));
            }
        }

        public static string Get(string key, string defaultValue) => Read(key, defaultValue);
        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue);
        public static int Get(string key, int defaultValue) => Read(key, defaultValue);
        public static long Get(string key, long defaultValue) => Read(key, defaultValue);
        public static double Get(string key, double defaultValue) => Read(key, defaultValue);
        public static DateTime Get(string key, DateTime defaultValue) => Read(key, defaultValue);
        public static void Set(string key, string value) => Write(key, value);
        public static void Set(string key, bool value) => Write(key, value);
        public static void Set(string key, int value) => Write(key, value);
        public static void Set(string key, long value) => Write(key, value);
        public static void Set(string key, double value) => Write(key, value);
        public static void Set(string key, DateTime value) => Write(key, value);

        public static void Remove(string key)
        {
            lock (Sync)
            {
                var all = Load();
                if (all.Remove(key)) File.WriteAllText(FilePath, JsonConvert.SerializeObject(all));
            }
        }
    }

    public static class MainThread
    {
        public static bool IsMainThread => !Device.IsInvokeRequired;
        public static void BeginInvokeOnMainThread(Action action) => Device.BeginInvokeOnMainThread(action);
        public static Task InvokeOnMainThreadAsync(Action action) => Device.InvokeOnMainThreadAsync(action);
        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func) => Device.InvokeOnMainThreadAsync(func);
        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => Device.InvokeOnMainThreadAsync(funcTask);
        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask) => Device.InvokeOnMainThreadAsync(funcTask);
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access) => NetworkAccess = access;
        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        /// <summary>
        /// Always reports Internet, and ConnectivityChanged is declared but never raised in this
        /// stub, unlike Xamarin.Essentials, which reports the device's real network access and
        /// raises the event when it changes.
        /// </summary>
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string _name;
        DevicePlatform(string name) => _name = name;
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public static DevicePlatform UWP { get; } = new DevicePlatform("UWP");
        public bool Equals(DevicePlatform other) => _name == other._name;
        public override bool Equals(object obj) => obj is DevicePlatform p && Equals(p);
        public override int GetHashCode() => _name?.GetHashCode() ?? 0;
        public override string ToString() => _name ?? string.Empty;
        public static bool operator ==(DevicePlatform a, DevicePlatform b) => a.Equals(b);
        public static bool operator !=(DevicePlatform a, DevicePlatform b) => !a.Equals(b);
    }

    public readonly struct DeviceIdiom : IEquatable<DeviceIdiom>
    {
        readonly string _name;
        DeviceIdiom(string name) => _name = name;
        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");
        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");
        public bool Equals(DeviceIdiom other) => _name == other._name;
        public override bool Equals(object obj) => obj is DeviceIdiom i && Equals(i);
        public override int GetHashCode() => _name?.GetHashCode() ?? 0;
        public override string ToString() => _name ?? string.Empty;
        public static bool operator ==(DeviceIdiom a, DeviceIdiom b) => a.Equals(b);
        public static bool operator !=(DeviceIdiom a, DeviceIdiom b) => !a.Equals(b);
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Any runtime platform other than UWP or iOS is reported as Android here.
        /// </summary>
        public static DevicePlatform Platform => Device.RuntimePlatform == Device.UWP ? DevicePlatform.UWP : Device.RuntimePlatform == Device.iOS ? DevicePlatform.iOS : DevicePlatform.Android;
        /// <summary>
        /// Idiom, Model and Manufacturer are fixed values in this stub and Version is the host
        /// operating system's, where Xamarin.Essentials reports the actual device.
        /// </summary>
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
        public static string Model => "Console";
        public static string Manufacturer => "QRMobile host";
        public static Version Version => Environment.OSVersion.Version;
        public static string VersionString => Version.ToString();
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message = null) : base(message) { }
    }

    public enum BrowserLaunchMode { SystemPreferred, External }

    public enum BrowserTitleMode { Default, Show, Hide }

    public class BrowserLaunchOptions
    {
        public BrowserLaunchMode LaunchMode { get; set; }
        public BrowserTitleMode TitleMode { get; set; }
        public Color PreferredControlColor { get; set; }
        public Color PreferredToolbarColor { get; set; }
    }

    public static class Browser
    {
        /// <summary>
        /// The launch mode and options are ignored and the task always gives true, because nothing
        /// is opened; Xamarin.Essentials opens a browser.
        /// </summary>
        public static Task<bool> OpenAsync(string uri, BrowserLaunchMode mode = BrowserLaunchMode.SystemPreferred) => Opened("BROWSER " + uri);
        public static Task<bool> OpenAsync(Uri uri, BrowserLaunchMode mode = BrowserLaunchMode.SystemPreferred) => Opened("BROWSER " + uri);
        public static Task<bool> OpenAsync(string uri, BrowserLaunchOptions options) => Opened("BROWSER " + uri);
        internal static Task<bool> Opened(string note) { ConsoleHost.Notify(note); return Task.FromResult(true); }
    }

    public class FileBase
    {
        public FileBase(string fullPath) => FullPath = fullPath;
        public string FullPath { get; }
    }

    public class ReadOnlyFile : FileBase
    {
        public ReadOnlyFile(string fullPath) : base(fullPath) { }
    }

    public class OpenFileRequest
    {
        public string Title { get; set; }
        public ReadOnlyFile File { get; set; }
    }

    public static class Launcher
    {
        public static Task<bool> OpenAsync(string uri) => Browser.Opened("OPEN " + uri);
        public static Task<bool> OpenAsync(Uri uri) => Browser.Opened("OPEN " + uri);
        public static Task OpenAsync(OpenFileRequest request) => Browser.Opened($"OPEN FILE {request.File?.FullPath} ({request.Title})");
    }

    public class ShareTextRequest
    {
        public string Title { get; set; }
        public string Subject { get; set; }
        public string Text { get; set; }
        public string Uri { get; set; }
    }

    public class ShareFile : FileBase
    {
        public ShareFile(string fullPath, string contentType = null) : base(fullPath) => ContentType = contentType;
        public string ContentType { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
        public System.Drawing.Rectangle PresentationSourceBounds { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request) => Browser.Opened($"SHARE {request.Subject} {request.Text} {request.Uri}".TrimEnd());
        public static Task RequestAsync(ShareFileRequest request) => Browser.Opened($"SHARE FILE {request.File?.FullPath} ({request.Title})");
    }

    public enum EmailBodyFormat { PlainText, Html }

    public class EmailAttachment : FileBase
    {
        public EmailAttachment(string fullPath) : base(fullPath) { }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public EmailBodyFormat BodyFormat { get; set; }
        public List<string> To { get; set; } = new List<string>();
        public List<EmailAttachment> Attachments { get; set; } = new List<EmailAttachment>();
    }

    public static class Email
    {
        /// <summary>
        /// Only the recipients, subject and attachment count reach the printed line; the body and
        /// its format are not used.
        /// </summary>
        public static Task ComposeAsync(EmailMessage message)
            => Browser.Opened($"EMAIL to {string.Join(", ", message.To)}: {message.Subject} ({message.Attachments.Count} attachment(s))");
    }

    public static class Clipboard
    {
        public static Task SetTextAsync(string text) => Browser.Opened("CLIPBOARD " + text);
    }
}
