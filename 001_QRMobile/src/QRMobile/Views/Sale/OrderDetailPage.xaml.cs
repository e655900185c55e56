/*
 * Shows one order's details bound to the supplied view model and handles three actions. Tracking
 * opens a dispatch page only when the order allows it. Updating the address opens a modal address
 * picker whose callback sends the chosen address ID with the order code to the shopping-cart
 * service. Cancelling prompts for a reason, sends it, and copies the returned status back onto the
 * model.
 */
using QRModels.ViewModels;
using ObvoRio.ViewModels;
using QRMobile.Views.Sale;
using Taltevo.CommonTypes;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QRTypes;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderDetailPage : ContentPageBase
    {
        OrderInfoViewModel VM
        {
            get; set;
        }

        public OrderDetailPage(OrderInfoViewModel oi)
		{
            VM = oi;
            InitializeComponent();

            // XAML bindings on this page resolve against the order view model.
            BindingContext = VM;
        }

        private async void btnTrack_Clicked(object sender, EventArgs e)
        {
            if (!VM.CanTrack)
            {
                QR.Instance.Alert.Error("Info", "Tracking information not available for this order");
                return;
            }
            var newPage = new DIspatchInfoPage(VM);
            await Shell.Current.Navigation.PushAsync(newPage);
        }

        private async void btnUpdateAddress_Clicked(object sender, EventArgs e)
        {
            var newPage = new SelectAddress();

            // Runs after the user picks an address. On failure an alert shows and the picker stays
            // open; the returned order and isNew are unused.
            newPage.OnSelectAddress = async delegate (AddressInfo address, bool isNew)
            {
                try
                {
                    var oi = await QR.Instance.Plugins.Services.ShoppingCart.UpdateAddress(VM.Code, address.ID);
                    await Shell.Current.Navigation.PopModalAsync();
                }
                catch (Exception ex)
                {
                    QR.Instance.Alert.Error("Error", ex.Message);
                }
            };
            await Shell.Current.Navigation.PushModalAsync(newPage);
        }

        private async void btnCancel_Clicked(object sender, EventArgs e)
        {
            try
            {
                var reason = await DisplayPromptAsync("Cancel Order", "Reason for cancellation", "Ok", "Cancel");
                // The prompt returns null when dismissed, so dismissing or a blank reason sends
                // nothing.
                if(string.IsNullOrWhiteSpace(reason))
                {
                    return;
                }
                IsBusy = true;
                var oi = await QR.Instance.Plugins.Services.ShoppingCart.CancelOrder(VM.Code, reason);
                // Only the status is copied back; cancellation errors are logged, not shown.
                VM.Model.NewOrderStatus = oi.NewOrderStatus;

            }
            catch (Exception ex)
            {
                QR.Instance.Logger.Error(ex, ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
