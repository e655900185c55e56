/*
 * Shows the subscription upgrade page, bound to the in-app purchase manager's subscriptions and
 * kept busy until that manager reports it is initialized. Initialization may finish before or
 * after the page appears, so readiness is checked on appearing and also caught by a global event
 * that is subscribed only while the page is visible. Buttons let the user link an existing
 * subscription code or ask for an email about other payment modes.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using QRMobile.Infrastructure;
using QRModels;
using QRTypes;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

// ReSharper disable once CheckNamespace
namespace QRMobile.Views
{
    public partial class UpgradePage : ContentPageBase
    {
        public UpgradePage()
        {
            InitializeComponent();

            // The page starts busy; either OnAppearing or the initialized event clears it.
            IsBusy                             = true;
            this.BindingContext                = InAppPurchaseManager.Instance.Subscriptions;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Subscribing before the IsInitialized check means an initialization that completes in
            // between is not missed.
            GlobalEventManager.Instance.OnIAPInitialized += Instance_OnIAPInitialized;

            if ( InAppPurchaseManager.Instance.IsInitialized )
            {
                this.BindingContext = InAppPurchaseManager.Instance.Subscriptions;
                IsBusy              = false;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Each appearance adds a handler, so it must be removed here or handlers would pile up
            // on the global manager.
            GlobalEventManager.Instance.OnIAPInitialized -= Instance_OnIAPInitialized;
        }

        void Instance_OnIAPInitialized()
        {
            this.BindingContext = InAppPurchaseManager.Instance.Subscriptions;
            IsBusy              = false;
        }

        private async void Assocsubscription_Clicked(object sender, EventArgs e)
        {
            var code = preSubCode.Text;
            // A null or empty code gets an alert and never reaches the purchase manager.
            if ( string.IsNullOrEmpty( code) )
            {
                QR.Instance.Alert.Error( "Error", "Invalid Code" );
                return;
            }

            try
            {
                await InAppPurchaseManager.Instance.AssociateSubscription(code);
            }
            catch (Exception exception)
            {
                QR.Instance.Alert.Error( "Error", exception.Message );
            }
        }

        private async void BtnLearnMore_OnClicked(object sender, EventArgs e)
        {
            // The notice is shown before the send, and a failed send is only logged, so the user
            // sees no error.
            QR.Instance.Alert.Error( "Information", "An email has been sent to your registered email address with information about other modes of payment" );
            try
            {
                await QR.Instance.Plugins.Services.Utils.SendPaymentModesInformationEmail( SessionManager.Instance.AccountInfo.Name );
            }
            catch ( Exception exception )
            {
                QR.Instance.Logger.Error( exception, exception.Message );
            }
        }
    }
}
