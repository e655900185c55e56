/*
 * Shows the signed-in account held by SessionManager and handles the account actions the user can
 * take from it. The constructor binds the page to the session's AccountInfo and rebinds it
 * whenever the global account-refreshed event fires. The logout event is listened to only while
 * the page is visible. Each button handler calls the session manager or web service and then
 * navigates through the Shell; sign-out and refresh failures are logged, while a failed address
 * change shows an alert.
 */
using System;
using ObvoRio.ViewModels;
using ObvoRio.Infrastructure;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalroVex.Models;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountPage : ContentPageBase
    {
        public ObvoRio.Infrastructure.AccountInfoViewModel VM { get; set; }

        public AccountPage()
        {
            InitializeComponent();
            // Subscribed once per page instance, so an account refresh raised anywhere in the app
            // swaps in the new AccountInfo object.
            GlobalEventManager.Instance.OnAccountRefreshed += Instance_OnAccountRefreshed; ;
            VM = SessionManager.Instance.AccountInfo;
            BindingContext = VM;
        }

        private void Instance_OnAccountRefreshed()
        {
            // Assigning BindingContext again points every binding at the newly loaded account
            // object instead of the one captured at construction.
            BindingContext = VM = SessionManager.Instance.AccountInfo;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Attached here and detached in OnDisappearing so repeated appearances don't stack
            // duplicate handlers.
            GlobalEventManager.Instance.OnLogout += Instance_OnLogout;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            GlobalEventManager.Instance.OnLogout -= Instance_OnLogout;
        }

        private async void Instance_OnLogout()
        {
        }

        private async void btnSignout_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The session is logged out first; the stack is then cleared so no pushed page
                // such as ChangePassword remains, and only then does the app switch to the
                // absolute home route.
                await SessionManager.Instance.Logout();
                await Shell.Current.Navigation.PopToRootAsync();
                await Shell.Current.GoToAsync("//home");
                
            }
            catch (Exception exp)
            {
                // Failures are only logged, so the user gets no alert.
                QR.Instance.Logger.Error(exp, exp.Message);
            }
        }
        private async void btnChangePassword_Clicked(object sender, EventArgs e)
        {
             await Shell.Current.Navigation.PushAsync(new ChangePassword(), true);
        }

        private async void btnUpdateAddress_Clicked(object sender, EventArgs e)
        {
            var page = new SelectAddress() { 
                OnSelectAddress = async (address,isNew) => {
                
                    try
                    {
                        // The server default is set first, and local AccountInfo changes only
                        // after that call succeeds, so a failure leaves local state as it was.
                        await this.Services.Web.SetCustomerDefaultAddress(SessionManager.Instance.Session.Model.Account.CustomerCode, address.ID);
                       
                        SessionManager.Instance.AccountInfo.DefaultAddress = address;
                        VM = SessionManager.Instance.AccountInfo;
                        // Closes the SelectAddress page pushed below.
                        await Shell.Current.Navigation.PopAsync();
                    }
                    catch (Exception e)
                    {
                        var error = e;
                        await this.DisplayAlert("Error", "Unable to set default address","OK");
                        
                    }
                 
                } };

             await Shell.Current.Navigation.PushAsync(page, true);
        }

        private async void btnUpgradeClicked(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync("//Subscription");
        }

        private async void btnViewMellelix_Clicked(object sender, EventArgs e)
        {
            var page = new MellelixSuiteLicencesPage();
            await Shell.Current.Navigation.PushAsync(page, true);
        }

        private async void btnRefresh_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Cleared in finally so the busy state ends even when Refresh throws.
                this.IsBusy = true;
                await SessionManager.Instance.Refresh(false);
                QR.Instance.Alert.ShortToast("Information", "Your account has been refreshed");
            }
            catch (Exception exp)
            {
                QR.Instance.Logger.Error(exp, exp.Message);

            }
            finally {
                this.IsBusy = false;
            }
        }

        private async void btnUpdateMobileClicked(object sender, EventArgs e)
        {
            await SessionManager.Instance.VerifyMobile(false);
        }

    }
}
