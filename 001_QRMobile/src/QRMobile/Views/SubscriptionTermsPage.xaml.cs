/*
 * Shows a subscription terms web page in a WebView and marks the page busy for two seconds. The
 * constructor loads the page, sets IsBusy, and starts a one-shot timer that clears it on the main
 * thread.
 */
using System;
using System.Threading;

using ObvoRio.ViewModels;

using QuickResponse.Constants;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubscriptionTermsPage : ContentPage
    {        
        public string Url { get; set; }

        public LoginViewModel LVM { get; set; }

        public System.Action OnAccept { get; set; } = null;

        /// <summary>
        /// Held in a field so the timer stays referenced until its single callback runs.
        /// </summary>
        Timer busyTimer = null;

        public SubscriptionTermsPage()
        {
            // The tick count in the query string gives each page instance a different URL.
            this.Url = QRModels.ViewModels.QREnvironment.Rebase(string.Format("https://content.publisher.example/Content/web2/app/SubscriptionTerms.html?ts={0}", System.Environment.TickCount));               

            InitializeComponent();

            termsContent.Source = new UrlWebViewSource() { Url = this.Url };

            IsBusy = true;

            // Period Infinite makes this fire once, after 2000 ms, on a pool thread, so IsBusy is
            // reset through the main thread.
            busyTimer = new Timer((o) => { MainThread.BeginInvokeOnMainThread(() => { IsBusy = false; }); }, null, 2000, Timeout.Infinite);
        }

        private async void btnOk_Clicked(object sender, EventArgs e)
        {
            // Returns to whatever page pushed this one.
            await Shell.Current.Navigation.PopAsync();
        }

        private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {            
        }
    }
}
