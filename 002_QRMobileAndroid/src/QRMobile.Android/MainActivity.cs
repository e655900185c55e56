using System;
using System.Linq;
using QRMobile.Infrastructure;
using QRMobile.Styles;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace QRMobile.Droid
{
    /// <summary>
    /// Stands for the Android head (MainActivity): registers the platform services that the shared code
    /// asks DependencyService for, then loads the app and runs it in the console host.
    /// `--uwp` starts the UWP app instead, as the UWP head would.
    /// </summary>
    public static class MainActivity
    {
        public static void Main(string[] args)
        {
            DependencyService.Register<IDeviceIdentifier, DeviceIdentifier>();
            DependencyService.Register<ISeriLogConfig, SeriLogConfig>();
            DependencyService.Register<IToast, Toast>();
            DependencyService.Register<IBaseUrl, BaseUrl>();
            DependencyService.Register<IAppRating, AppRating>();
            DependencyService.Register<INativeServices, NativeServices>();
            if (args.Contains("--uwp"))
            {
                Device.RuntimePlatform = Device.UWP;
                ConsoleHost.Run(() => new UWPApp());
            }
            else
                ConsoleHost.Run(() => new App());
        }
    }

    /// <summary>The device's id (kept in Preferences) and the app's version.</summary>
    public class DeviceIdentifier : IDeviceIdentifier
    {
        public string GetDeviceId()
        {
            var id = Preferences.Get("DeviceId", string.Empty);
            if (string.IsNullOrEmpty(id))
                Preferences.Set("DeviceId", id = Guid.NewGuid().ToString("N"));
            return id;
        }

        public string GetAppVersion() => typeof(App).Assembly.GetName().Version.ToString(3);
    }

    public class SeriLogConfig : ISeriLogConfig
    {
        public LoggerConfiguration Configure(LoggerConfiguration config) => config;
    }

    public class Toast : IToast
    {
        public void Show(string message, ToastDuration duration = ToastDuration.Short) => ConsoleHost.Notify("TOAST " + message);
    }

    public class BaseUrl : IBaseUrl
    {
        public string GetPath(string path) => System.IO.Path.Combine(FileSystem.AppDataDirectory, path ?? string.Empty);
    }

    public class AppRating : IAppRating
    {
        public void RateApp() => ConsoleHost.Notify("OPEN the app's store page");
    }

    public class NativeServices : INativeServices
    {
        public void OnThemeChanged(ThemeManager.Theme theme)
        {
        }

        public ThemeManager.Theme GetOperatingSystemTheme() => ThemeManager.Theme.Light;
    }
}
