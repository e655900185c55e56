using System;
using System.Threading.Tasks;
using QRModels.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views.Sale
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DIspatchInfoPage : ContentPage
    {
        public OrderInfoViewModel VM { get; set; }
        /// <summary>
        /// Loads dispatches on a background task so the constructor returns without waiting; any
        /// exception from GetDispatches is not observed here.
        /// </summary>
        public DIspatchInfoPage(OrderInfoViewModel model)
        {
            InitializeComponent();
            VM = model;
            this.IsBusy = true;
            BindingContext = VM;
            Task.Run(async () =>
            {
                try
                {
                    await VM.GetDispatches();
                }
                finally
                {
                    // Runs in finally so the busy flag clears even when the fetch fails, and is
                    // marshalled to the main thread because it changes page state.
                    await MainThread.InvokeOnMainThreadAsync(() => IsBusy = false);
                }
            });
        }

        async void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            var lbl = sender as Label;
            // Does nothing unless the sender is a Label and the view model allows tracking.
            if (lbl != null && VM.CanTrack)
            {
                // Copies the tapped text before pushing the tracking page.
                await Clipboard.SetTextAsync(lbl.Text);
                var popup = new IndiaPostTrackingPage();
                await Shell.Current.Navigation.PushAsync(popup);
            }
        }
    }
}
