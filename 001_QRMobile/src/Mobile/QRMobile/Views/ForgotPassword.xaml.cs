/*
 * A two-step password reset page. Each change to the email entry is copied into the view model.
 * The reset button then asks the session service to send a reset code and sets ResetRequested. The
 * update button sends that code with the new password, confirms success and leaves the page. Both
 * service calls set IsBusy while they run and clear it in a finally block, so it is reset even
 * when a call throws.
 */
using QRModels.ViewModels;
using QRMobile.ViewModels;
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;
using System;
using System.ComponentModel.DataAnnotations;
using Telerik.XamarinForms.Common.DataAnnotations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPassword : ContentPageBase
    {
        /// <summary>
        /// One view model instance serves as the binding context and holds all state read by both
        /// click handlers.
        /// </summary>
        FPViewModel VM = new FPViewModel();
        public ForgotPassword()
        {
            InitializeComponent();
            // The bindings resolve against the same instance that the handlers and
            // Entry_TextChanged update.
            BindingContext = VM;
        }

        /// <summary>
        /// Builds the request with ToRPInfo, which checks no fields itself. Any failure gives the
        /// same generic alert and keeps the page open.
        /// </summary>
        private async void btnUpdate_Clicked(object sender, EventArgs e)
        {
            try
            {
                VM.IsBusy = true;
                await Services.Session.ResetPassword(VM.ToRPInfo());
                await DisplayAlert("Success", "Password changed successfully!", "Ok");
                // This runs only after the user dismisses the success alert, because DisplayAlert
                // is awaited.
                await Shell.Current.Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                QR.Instance.Logger.Error(ex, ex.Message);
                await DisplayAlert("Error", "Your password could not be updated", "Ok");
            }
            finally
            {
                VM.IsBusy = false;
            }
        }

        /// <summary>
        /// If the email is null or empty, ToFPInfo throws an ArgumentException before any request
        /// is sent. The catch below then shows its message. ResetRequested becomes true only after
        /// the request completes without error.
        /// </summary>
        private async void BtnReset_OnClicked(object sender, EventArgs e)
        {
            try
            {
                VM.IsBusy = true;
                await Services.Session.SendResetPasswordRequest(VM.ToFPInfo());
                VM.ResetRequested = true;
            }
            catch (Exception ex)
            {
                QR.Instance.Logger.Error(ex, ex.Message);
                // If Alert is null, the error is only logged and the user sees nothing.
                QR.Instance.Alert?.Error("Error", ex.Message);
            }
            finally
            {
                VM.IsBusy = false;
            }
        }
        /// <summary>
        /// Fields marked Ignore hold page state. The others carry validation and display attributes
        /// for the reset form.
        /// </summary>
        public class FPViewModel : BaseViewModelBare
        {
            string _UserEmail;
            string _resetCode;
            string _newPassword;
            string _confirmPassword;
            bool _isBusy;
            bool _resetRequested; 
            [Ignore]
            public bool ResetRequested
            {
                get => _resetRequested;
                set => SetProperty(ref _resetRequested, value);
            }
            [Ignore]
            public string EmailAddress
            {
                get => _UserEmail;
                set => SetProperty(ref _UserEmail, value);
            }
            [Required]
            [DisplayOptions(Header = "New Password", PlaceholderText = "New Password")]
            public string NewPassword
            {
                get => _newPassword;
                set => SetProperty(ref _newPassword, value);
            }
            /// <summary>
            /// Compare checks that ConfirmPassword equals NewPassword. The {0} and {1} in the
            /// message are filled with the two property names.
            /// </summary>
            [Compare("NewPassword", ErrorMessage = "{0} must match {1}")]
            [Required]
            [DisplayOptions(Header = "Confirm new password", PlaceholderText = "Confirm new password")]
            public string ConfirmPassword
            {
                get => _confirmPassword;
                set => SetProperty(ref _confirmPassword, value);
            }
            [Required]
            [DisplayOptions(Header = "Reset Code", PlaceholderText = "Reset Code received via Email")]
            public string ResetCode
            {
                get => _resetCode;
                set => SetProperty(ref _resetCode, value);
            }
            [Ignore]
            public bool IsBusy
            {
                get => _isBusy;
                set => SetProperty(ref _isBusy, value);
            }
            public AppResetPassword ToRPInfo()
            {
                return new AppResetPassword
                {
                    Password = NewPassword,
                    ResetCode = ResetCode,
                    UserEmail = EmailAddress,
                    ConfirmPassword=ConfirmPassword,
                    DeviceInfo = GetDeviceInfo()
                };
            }
            /// <summary>
            /// EmailAddress is filled only through Entry_TextChanged. The check below is the one
            /// rule this method enforces before building the request.
            /// </summary>
            public AppForgotPassword ToFPInfo()
            {
                if (string.IsNullOrEmpty(EmailAddress))
                    throw new ArgumentException("Email address is required");
                return new AppForgotPassword
                {
                    UserEmail = EmailAddress,
                    DeviceInfo = GetDeviceInfo()
                };
            }
            /// <summary>
            /// Device details are read fresh from the device plugin and environment config for each
            /// request.
            /// </summary>
            private DeviceInfo GetDeviceInfo()
            {
                IDevice device = QR.Instance.Plugins.Device;
                return new DeviceInfo
                {
                    AppVersion = QR.Instance.Plugins.GetEnvConfig().AppVersion,
                    Platform = device.GetPlatform(),
                    UUID = device.GetMachineID(),
                    Model = device.GetModel(),
                    Version = device.GetOSVersion(),
                    Manufacturer = device.GetManufacturer()
                };
            }
        }

        /// <summary>
        /// Each keystroke replaces EmailAddress with the entry's whole current text, so it always
        /// matches what the entry shows.
        /// </summary>
        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            VM.EmailAddress = e.NewTextValue;
        }

        private void btnSubmitReset_Clicked(object sender, EventArgs e)
        {

        }
    }
}
