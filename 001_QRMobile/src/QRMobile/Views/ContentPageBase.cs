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

        /// <summary>Shows or hides the page's busy indicator, from any thread.</summary>
        public void SetBusy(bool busy) => Device.BeginInvokeOnMainThread(() => IsBusy = busy);
    }
}
