/*
 * Shows a terms page from a rebased URL in a WebView, marks the page busy for two seconds, and
 * passes the agree or disagree choice to caller-set callbacks.
 */
using Serilog;
using System;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class AskTaltevoTermsPage : ContentPage
    {
        public Action OnAgree { get; set; }
        public Action OnDisagree { get; set; }

        private Timer busyTimer = null;
        public string Url { get; set; }

        public AskTaltevoTermsPage()
        {
            // The tick-count query value makes the URL differ on each construction, so a cached
            // copy is not matched.
            Url = QRModels.ViewModels.QREnvironment.Rebase($"https://content.publisher.example/Content/web2/app/AskTaltevoTerms.html?ts={Environment.TickCount}");
            InitializeComponent();

            termsContent.Source = new UrlWebViewSource { Url = Url };
            IsBusy = true;
            // Fires once after 2000 ms (period -1); IsBusy is set on the main thread because the
            // callback runs on a pool thread.
            busyTimer = new Timer((s) => Device.BeginInvokeOnMainThread(() => IsBusy = false), null, 2000, -1);
        }

        void btnAgree_Clicked(System.Object sender, System.EventArgs e)
        {
            // If no callback is set, the tap does nothing.
            OnAgree?.Invoke();
        }

        void btnDisagree_Clicked(System.Object sender, System.EventArgs e)
        {
            OnDisagree?.Invoke();
        }

        void WebView_Navigated(System.Object sender, Xamarin.Forms.WebNavigatedEventArgs e)
        {
        }
    }
}
