/*
 * Shows alerts, using as binding context an AlertsViewModel built from the notification ID the
 * caller passes, or -1 when none is given.
 */
using Telerik.XamarinForms.DataControls.ListView;
using QRModels.Models;
using QRMobile.ViewModels;
using QRUtilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QRModels;
using System.Net.Http.Headers;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertsPage : ContentPageBase
    {
        AlertsViewModel viewModel;

        public AlertsPage(int selectedNotificationID = -1)
        {
            InitializeComponent();

            // The chained assignment keeps the field and BindingContext on the same view model
            // instance.
            BindingContext = viewModel = new AlertsViewModel(selectedNotificationID);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();            
        }
    }
}
