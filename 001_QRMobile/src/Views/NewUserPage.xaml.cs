/*
 * Shows a signup screen whose data form is built from the attributed properties of the nested view
 * model, so each field's header, order and validation come from those attributes. The form's
 * validation outcome is copied into the view model's IsValid flag. The register button runs
 * validation and, when it passes, executes the Register command. That command sends the entered
 * details plus device information to the session service. The page's own callbacks then either
 * show the error or confirm by email, return to the root page and prompt for login.
 */
using Taltevo.CommonTypes;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows.Input;
using QRModels.ViewModels;
using QRUtilities.Services;
using QRMobile.ViewModels;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using ObvoRio.ViewModels.Plugins;
using Telerik.XamarinForms.Common.DataAnnotations;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QRMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewUserPage : ContentPageBase
    {
        /// <summary>
        /// Created once in the constructor and used both as the binding context and as the place
        /// where validation results are stored.
        /// </summary>
        private NewUserViewModel VM { get; set; }
        public NewUserPage()
        {
            InitializeComponent();

            VM = new NewUserViewModel()
            {
                OnSignupSuccess = async (result) => {
                    // The email shown is taken from the first user in the returned result.
                    await DisplayAlert("Success", $"Thank you for signing up. An email has been sent to {result.Users.First().UserEmail}. Please follow the instrunctions in the email to activate your account", "OK");
                    // The stack is popped to the root before the login prompt runs, so the login
                    // flow opens above the root page rather than above this form.
                    await Shell.Current.Navigation.PopToRootAsync();
                    QR.Instance.Plugins.PromptLogin.Execute(null);
                },
                OnSignupFailed = async (e) => {
                    await DisplayAlert("Error", e.Message, "OK");
                },
            };

            BindingContext = VM;
            // Keeps VM.IsValid in step with the form, so the check in btnRegister_Clicked sees the
            // outcome this handler last stored.
            registerForm.FormValidationCompleted += RegisterForm_FormValidationCompleted;
            // Valid fields keep a transparent background, while invalid ones get a light pink
            // background with indian-red feedback text.
            registerForm.EditorStyle = new Telerik.XamarinForms.Input.DataForm.DataFormEditorStyle
            {
                Background = new Telerik.XamarinForms.Common.Background { Fill = Color.Transparent },
                HeaderForeground = FindDynamicResource<Color>("HeadingTextColor"),
                PositiveFeedbackBackground = new Telerik.XamarinForms.Common.Background { Fill = Color.Transparent },
                NegativeFeedbackBackground = new Telerik.XamarinForms.Common.Background { Fill = Color.LightPink },
                NegativeFeedbackForeground = Color.IndianRed,
                Height=50,
                HeaderFontSize=13,
                FeedbackFontSize=11
            };
        }

        private void RegisterForm_FormValidationCompleted(object sender, Telerik.XamarinForms.Input.DataForm.FormValidationCompletedEventArgs e)
        {
            VM.IsValid = e.IsValid;
        }

        /// <summary>
        /// Registration is requested only when the form's last validation left IsValid true. Any
        /// exception raised here is reported with one generic message.
        /// </summary>
        private async void btnRegister_Clicked(object sender, EventArgs e)
        {
            try
            {
                VM.TermsAccepted = true;
                registerForm.ValidateAll();

                if (VM.IsValid)
                {
                    VM.Register.Execute(null);
                }
            }
            catch (Exception exc)
            {
                await DisplayAlert("Error", "Please provide all required data", "OK");
            }
        }

        private void registerForm_FormValidationCompleted(object sender, Telerik.XamarinForms.Input.DataForm.FormValidationCompletedEventArgs e)
        {

        }

        private void registerForm_PropertyValidationCompleted(object sender, Telerik.XamarinForms.Input.DataForm.PropertyValidationCompletedEventArgs e)
        {
        }
        /// <summary>
        /// Pushes the terms page onto the Shell stack with animation, so the user comes back to
        /// this form with the entered values still in place.
        /// </summary>
        private async void btnTerms_Clicked(object sender, EventArgs e)
        {
            await Shell.Current.Navigation.PushAsync(new TermsPage(), true);
        }

        private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            var page = new SubscriptionTermsPage();
            // Opens the subscription terms modally, on top of the navigation stack.
            await Shell.Current.Navigation.PushModalAsync(page);
        }

        public class NewUserViewModel : BaseViewModelX
        {
            private string _title;

            /// <summary>
            /// Allows 2 to 4 characters, so "Mr." with 3 passes and "Doctor" with 6 fails.
            /// </summary>
            [NonEmptyValidator("Title is required")]
            [StringLengthValidator(2, 4, "Too long (2-4 chars)")]
            [DisplayOptions(Header = "Title", PlaceholderText = "Mr., Mrs., Ms., M/S etc", Position = 0)]
            public string Title
            {
                get { return _title; }
                set { SetProperty(ref _title, value); }
            }

            string _name;
            [NonEmptyValidator("Full Name is required")]
            [StringLengthValidator(2, 50)]
            [DisplayOptions(Header = "Full Name", PlaceholderText = "Enter your Full Name", Position = 1)]
            public string Name
            {
                get { return _name; }
                set { SetProperty(ref _name, value); }
            }

            string _emailAddress;
            [DisplayOptions(Header = "Email Address", PlaceholderText = "Your email address", Position = 2)]
            [EmailValidator]
            public string EmailAddress
            {
                get { return _emailAddress; }
                set { SetProperty(ref _emailAddress, value); }
            }

            string _password;
            /// <summary>
            /// Passwords must be 7 to 15 characters long; a 6-character entry fails before any
            /// request is sent.
            /// </summary>
            [NonEmptyValidator("Password is required")]
            [StringLengthValidator(7, 15)]
            [DisplayOptions(Header = "Password", PlaceholderText = "A password for your account (7-15 chars)", Position = 3)]
            public string Password
            {
                get { return _password; }
                set { SetProperty(ref _password, value); }
            }

            private string _confirmPassword;
            [NonEmptyValidator("Confirm Password is required")]
            [StringLengthValidator(7, 15)]
            [Compare(nameof(Password), ErrorMessage ="{0} must match {1}")]
            [DisplayOptions(Header = "Confirm Password", PlaceholderText = "Confirm Password", Position = 4)]
            public string ConfirmPassword
            {
                get { return _confirmPassword; }
                set { SetProperty(ref _confirmPassword, value); }
            }
            private string _mobile;

            private bool _termsAccepted;

            /// <summary>
            /// The range runs from true to true, so false is the only value this check rejects, and
            /// it shows the terms message.
            /// </summary>
            [NonEmptyValidator("{0} is required")]
            [RangeAttribute(typeof(bool), "true", "true", ErrorMessage = "Please accept the terms & conditions!")]
            [DisplayOptions(Header = "I accept the terms and conditions", Position = 6)]
            public bool TermsAccepted
            {
                get { return _termsAccepted; }
                set { SetProperty(ref _termsAccepted, value); }
            }

            /// <summary>
            /// Marked Ignore so the data form generates no editor for the command.
            /// </summary>
            [Ignore]
            public ICommand Register { get; set; }

            /// <summary>
            /// Gathers the device details, builds a Registration from the current field values and
            /// awaits the session service's Create. The result goes to OnSignupSuccess, and any
            /// exception from the device calls or the service goes to OnSignupFailed, so nothing
            /// escapes this async void method.
            /// </summary>
            private async void RegisterUser(object parameter)
            {
                try
                {
                    var device = QR.Instance.Plugins.Device;
                    var deviceInfo = new DeviceInfo
                    {
                        AppVersion = device.GetVersion(),
                        Model = device.GetModel(),
                        Platform = device.GetPlatform(),
                        UUID = device.GetMachineID(),
                        Manufacturer = device.GetManufacturer(),
                        Version = device.GetOSVersion()
                    };

                    var signupService = Services.Session;

                    var result = await signupService.Create(new Registration
                    {
                        AcceptedTermsAndConditions = TermsAccepted,
                        Password = Password,
                        ConfirmPassword = ConfirmPassword,
                        FullName = Name,
                        UserEmail = EmailAddress,
                        Title = Title,
                        DeviceInfo = deviceInfo
                    });

                    OnSignupSuccess?.Invoke(result);
                }
                catch (Exception e)
                {
                    OnSignupFailed?.Invoke(e);
                }
            }

            /// <summary>
            /// Starts as true, so it reads valid until the form first reports a validation result.
            /// </summary>
            private bool _isValid = true;
            [Ignore]
            public bool IsValid
            {
                get { return _isValid; }
                set { SetProperty(ref _isValid, value); }
            }

            public NewUserViewModel()
            {
                // Wraps RegisterUser so the page can start registration through the command's
                // Execute.
                Register = new QRDelegateCommand(RegisterUser);
            }

            /// <summary>
            /// Set by the page. Because both callbacks are invoked with the null-conditional
            /// operator, an unset callback means the outcome is simply dropped.
            /// </summary>
            [Ignore]
            public Action<SignupResult> OnSignupSuccess { get; set; }
            [Ignore]
            public Action<Exception> OnSignupFailed { get; set; }
        }
    }
}
