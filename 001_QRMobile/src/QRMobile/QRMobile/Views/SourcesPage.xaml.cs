/*
 * Loads a remote web page into the web view, shows the page as busy for two seconds, and goes back
 * when OK is tapped.
 */
using QRModels;
using QRUtilities;
using System;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SourcesPage : ContentPage
    {
        public string Url { get; set; }

        Timer busyTimer;

        public SourcesPage()
        {
            // The tick count makes each URL different, so a cached copy is not reused.
            Url = "https://content.publisher.example/Content/web2/app/Source.html?ts=" + System.Environment.TickCount;
            InitializeComponent();

            source.Source = new UrlWebViewSource { Url = Url };
            IsBusy = true;
            // A period of -1 makes the timer fire once, after 2000 ms.
            busyTimer = new Timer(new TimerCallback(o =>
            {
                // Timer callbacks run on a pool thread, so IsBusy is set on the UI thread.
                Device.BeginInvokeOnMainThread(() => IsBusy = false);
            }), null, 2000, -1);
        }


        private async void btnOk_Clicked(object sender, EventArgs e)
        {
            await Shell.Current.Navigation.PopAsync();
        }
    }
}
