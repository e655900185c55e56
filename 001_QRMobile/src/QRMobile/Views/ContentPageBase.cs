using ObvoRio.Services;
using ObvoRio.ViewModels;
using QRModels.Infrastructure;
using QRModels.ViewModels;
using Xamarin.Forms;

namespace QRMobile.Views
{
    /// <summary>The app's pages: a ContentPage with the app's plugins and services at hand.</summary>
    public class ContentPageBase : ContentPage
    {
        public IQRPlugins Plugins => QR.Instance.Plugins;

        public IDataServices Services => Plugins?.Services;

        public ILoggingService Logger => Plugins?.Logger;

        /// <summary>A resource by key, from the page up to the application.</summary>
        public T FindDynamicResource<T>(string key)
        {
            for (Element e = this; e != null; e = e.Parent)
                if (e is VisualElement v && v.Resources != null && v.Resources.TryGetValue(key, out var value) && value is T found)
                    return found;
            return Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue) && appValue is T appFound ? appFound : default(T);
        }

        /// <summary>Shows or hides the page's busy indicator, from any thread.</summary>
        public void SetBusy(bool busy) => Device.BeginInvokeOnMainThread(() => IsBusy = busy);
    }
}
