/*
 * Backs a password change page: the nested view model is the page's binding source and holds the
 * entered passwords plus a busy flag. On update, the page checks that the new password is
 * non-empty and equals the confirmation. It then sets busy and sends a request built from the
 * fields plus session device and email. On success it alerts and returns to the root page. Any
 * exception is shown as an alert, and busy is cleared in every case.
 */
using QRMobile.ViewModels;
using Taltevo.CommonTypes;
using System;
using System.ComponentModel.DataAnnotations;
using Telerik.XamarinForms.Common.DataAnnotations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePassword : ContentPageBase
    {
        /// <summary>
        /// Created at field initialisation, so the instance exists before InitializeComponent and
        /// becomes the binding context afterwards.
        /// </summary>
        CPViewModel VM = new CPViewModel();
        public ChangePassword()
        {
            InitializeComponent();
            this.BindingContext = VM;
        }

        void Validate() {
            if(string.IsNullOrEmpty(VM.NewPassword))
                throw new Exception("Please enter a password");
            // Default String.Compare is culture-aware and case-sensitive, so "Abc" and "abc" count
            // as a mismatch.
            if(String.Compare(VM.NewPassword, VM.ConfirmPassword) != 0)
                throw new Exception("Passwords don't match");

        }
        private async void btnUpdate_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Validation runs before IsBusy is set, so a failure goes straight to the catch
                // block and shows its message.
                Validate();
                VM.IsBusy = true;
                await Services.Session.ChangePassword(VM.ToInfo());
                await DisplayAlert("Success", "Password changed successfully!", "Ok");
                 // Reached only after both the service call and the success alert complete without
                 // throwing.
                 await Shell.Current.Navigation.PopToRootAsync();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error",ex.Message, "Ok");
            }
            finally {
                VM.IsBusy = false;
            }
        }

        public class CPViewModel : BaseViewModelBare
        {
            [Required,DisplayOptions(Header="Current Password", PlaceholderText ="Current Password")]
            public string OldPassword
            {
                get { return _oldPassword; }
                set { SetProperty(ref _oldPassword, value); }
            }

            [Required, DisplayOptions(Header = "New Password", PlaceholderText = "New Password")]
            public string NewPassword
            {
                get { return _newPassword; }
                set { SetProperty(ref _newPassword, value); }
            }

            /// <summary>
            /// The attribute declares the same match rule that Validate enforces in code.
            /// </summary>
            [Required,Compare(nameof(NewPassword), ErrorMessage ="{0} must match {1}"), DisplayOptions(Header = "Confirm new password", PlaceholderText = "Confirm new password")]
            public string ConfirmPassword
            {
                get { return _confirmPassword; }
                set { SetProperty(ref _confirmPassword, value); }
            }

            [Ignore]
            public bool IsBusy
            {
                get { return _isBusy; }
                set { SetProperty(ref _isBusy, value); }
            }

            /// <summary>
            /// Reads the current session model, so a session must be active; NewPassword maps to
            /// Password.
            /// </summary>
            public AppUpdatePassword ToInfo() => new AppUpdatePassword
            {
                OldPassword = this.OldPassword,
                Password = this.NewPassword,
                ConfirmPassword = this.ConfirmPassword,
                DeviceInfo = ObvoRio.Infrastructure.SessionManager.Instance.Session.Model.Device,
                UserEmail = ObvoRio.Infrastructure.SessionManager.Instance.Session.Model.Account.UserEmail
            };

            string _oldPassword, _newPassword, _confirmPassword;
            bool _isBusy;
        }
    }
}
