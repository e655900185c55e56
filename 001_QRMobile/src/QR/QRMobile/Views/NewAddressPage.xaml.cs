/*
 * Collects a new delivery address in a Telerik data form, validates it and saves it through the
 * shopping cart service. The nested model is the form's source, and attributes on its properties
 * set the headers, required checks, the pincode pattern and the state list. On submit, the page
 * validates every editor and reads the result stored by the validation handler. It then converts
 * the model to the common address type, adding customer code and mobile from the session, and
 * passes the saved address to OnAddressAdded on the main thread.
 */
using System;
using QRMobile.ViewModels;
using Telerik.XamarinForms.Common.DataAnnotations;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Input.DataForm;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace QRMobile.Views
{
    public partial class NewAddressPage : ContentPageBase
    {
        /// <summary>
        /// Receives the address returned by the service; if unset, a successful save notifies no
        /// one.
        /// </summary>
        public Action<Taltevo.CommonTypes.AddressInfo> OnAddressAdded { get; set; }

        public class NewAddressInfo : BaseViewModelX
        {
            /// <summary>
            /// The "States" key is resolved by the data source provider assigned in the
            /// constructor, which also switches this property to an auto-complete editor.
            /// </summary>
            [NonEmptyValidator]
            [DisplayOptions(Header = "Select State")]
            [DataSourceKey("States")]
            public string State { get; set; } = "TAMIL NADU";
            /// <summary>
            /// Kept off the form, so it keeps its default unless set in code.
            /// </summary>
            [Ignore]
            public string Country { get; set; } = "India";
            public NewAddressInfo()
            {

            }

            [NonEmptyValidator]
            [DisplayOptions(Header = "Address 1 (Building Name/Door #/Flat #)")]
            public string Address1 { get; set; }
            [DisplayOptions(Header = "Address 2 (Street Name / Location)")]
            public string Address2 { get; set; }
            [DisplayOptions(Header = "Address 3 (Area / Township)")]
            public string Address3 { get; set; }
            [DisplayOptions(Header = "Address 4 (Landmark)")]
            public string Address4 { get; set; }
            [NonEmptyValidator]
            [DisplayOptions(Header = "City")]
            public string City { get; set; }
            /// <summary>
            /// Accepts exactly six digits with a nonzero first digit: "600001" passes, while
            /// "060001" and "60001" fail.
            /// </summary>
            [RegularExpressionValidator("^[1-9][0-9]{5,5}$", "Pincode must be a number having 6 digits", null)]
            [DisplayOptions(Header = "Pincode")]
            public string Pincode { get; set; }
            /// <summary>
            /// Not shown on the form, so it stays null unless set in code.
            /// </summary>
            [Ignore]
            public string LandlinePhone { get; set; }
            /// <summary>
            /// Customer code and mobile come from the session singleton; if the session or account
            /// is missing, the access throws and the submit handler shows the message.
            /// </summary>
            public Taltevo.CommonTypes.AddressInfo ToInfo()
            {
                return new Taltevo.CommonTypes.AddressInfo()
                {
                    CustomerCode = ObvoRio.Infrastructure.SessionManager.Instance.Session.Model.Account.CustomerCode,
                    Address1 = Address1,
                    Address2 = Address2,
                    Address3 = Address3,
                    Address4 = Address4,
                    City = City,
                    Country = Country,
                    LandlinePhone = LandlinePhone,
                    MobilePhone = ObvoRio.Infrastructure.SessionManager.Instance.AccountInfo.Mobile,
                    Pincode = Pincode,
                    State = State
                };
            }
        }

        [IgnoreAttribute]
        NewAddressInfo address = new NewAddressInfo();
        /// <summary>
        /// Set from the form's validation-completed event; it starts false, so submission is
        /// blocked until the form reports a valid result.
        /// </summary>
        bool isValid;
        public NewAddressPage()
        {
            InitializeComponent();
            form.Source = address;
            form.PropertyDataSourceProvider = new QRMobile.Helpers.StatesDataSourceProvider();
            form.RegisterEditor("State", EditorType.AutoCompleteEditor);
            form.FormValidationCompleted += (s, e) => isValid = e.IsValid;
            // Invalid fields get a light pink background and indian red feedback text, and valid
            // ones stay transparent.
            form.EditorStyle = new DataFormEditorStyle
            {
                Background = new Telerik.XamarinForms.Common.Background
                {
                    Fill = Color.Transparent
                },
                HeaderForeground = FindDynamicResource<Color>("HeadingTextColor"),
                PositiveFeedbackBackground = new Telerik.XamarinForms.Common.Background
                {
                    Fill = Color.Transparent
                },
                NegativeFeedbackBackground = new Telerik.XamarinForms.Common.Background
                {
                    Fill = Color.LightPink
                },
                NegativeFeedbackForeground = Color.IndianRed,
                Height = 50,
                HeaderFontSize = 13,
                FeedbackFontSize = 11
            };
        }
        private void Validate()
        {

        }
        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                form.ValidateAll();
                // Returning here still runs the finally block, which re-enables a button that was
                // never disabled.
                if (!isValid)
                    return;
                // Disabled while the save is awaited so repeated taps cannot send duplicate
                // addresses.
                submitBtn.IsEnabled = false;
                Taltevo.CommonTypes.AddressInfo newAddress = await Services.ShoppingCart.AddCustomerAddress(address.ToInfo());

                // The callback runs on the main thread so listeners can update the UI.
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    OnAddressAdded?.Invoke(newAddress);
                });
            }
            catch (Exception x)
            {
                // Any failure, whether from the service, the session lookup or the callback, is
                // shown as an alert with its message.
                await DisplayAlert("Error", x.Message, "OK");
            }
            finally
            {
                submitBtn.IsEnabled = true;
            }
        }
    }
}
