/*
 * Shows a login screen and reports its outcome to the caller. The constructor builds a view model
 * whose success and failure callbacks show a message and then invoke the optional actions passed
 * in. The page also logs on appearing, marks the two text fields' id types, and pushes the
 * forgot-password or sign-up page when tapped.
 */
using QRMobile.CustomControls;
using QRModels.Helpers;
using ObvoRio.ViewModels;
using CalroVex.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public Action OnLoginSuccess { get; set; }
        public Action OnLoginFailed { get; set; }
        public LoginViewModel LVM { get; set; }
        public LoginPage(Action onSuccess = null, Action onFailure = null)
        {
            OnLoginSuccess = onSuccess;
            OnLoginFailed = onFailure;
            InitializeComponent();
            LVM = new LoginViewModel(new LoginInfoModel())
            {
                OnLoginSuccessful = (obj) =>
                {
                    QR.Instance.Alert.ShortToast("Authentication", "Successfully Authenticated");
                    OnLoginSuccess?.Invoke();
                },
                OnLoginFailed = (e) =>
                {
                    QR.Instance.Alert.Error("Error", e.ExtractMessage());
                    OnLoginFailed?.Invoke();
                }
            };
            // Set after InitializeComponent so the page's bindings resolve against LVM.
            BindingContext = LVM;
            this.Appearing += HomePage_Appearing;
            txtPwd.CustomIdType = CustomIdType.Password;
            txtLogin.CustomIdType= CustomIdType.Username;
        }

        private void HomePage_Appearing(object sender, EventArgs e)
        {
            QR.Instance.Logger.Info(Title + "-Entry");
        }

        private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // Each tap pushes a new page instance onto the Shell navigation stack.
            await Shell.Current.Navigation.PushAsync(new ForgotPassword());
        }

        private async void btnSignup_Clicked(object sender, EventArgs e)
        {
            await Shell.Current.Navigation.PushAsync(new NewUserPage());
        }
    }
}
